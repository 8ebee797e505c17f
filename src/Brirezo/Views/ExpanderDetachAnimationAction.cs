/*
 * Plays the expander detach movie with a sound, waits until the movie reaches its last frame, then
 * opens ExpanderDetachResultAction with the server result from Args and removes itself. Args are
 * stored in OnViewLoad and the animation starts in OnViewAdd.
 */
namespace Brirezo.Views
{
    using Brirezo.Commands;
    using Brirezo.Core;
    using Brirezo.Models;
    using Or.Serialization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Brirezo.Types;
    using Brirezo.Services;
    using Or.DI;

	public class ExpanderDetachAnimationAction : Brirezo.Core.Action<ExpanderDetachAnimationView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary resultInfo;

			public Args(JsonDictionary resultInfo)
			{
				this.resultInfo = resultInfo;
			}
		}

		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			yield break;
		}

		private void OnViewAdd()
		{
			StartCoroutine(OnStartAnimation());
		}

		private IEnumerator OnStartAnimation()
		{
			view.charaPlayer.AttachMovie("sp_dungeon_expander_delete")
			                 .GotoAndPlay(1);

			Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17022401_BOOKMARK_ADD_1);

			// Checked once per frame; the loop ends when currentFrame equals totalFrames, so a
			// movie that never reaches its last frame keeps this coroutine waiting.
			var flg = false;
			while (!flg)
			{
				if (view.charaPlayer.currentMovie.currentFrame == view.charaPlayer.currentMovie.totalFrames)
				{
					view.charaPlayer.currentMovie.Stop();
					flg = true;
				}
				yield return null;
			}

			OnCompleteAnimation();

			yield break;
		}

		private void OnCompleteAnimation()
		{
			// The result popup is opened before this popup removes itself.
			var args = new ExpanderDetachResultAction.Args(m_args.resultInfo);

			dispatcher.AddPopupAction<ExpanderDetachResultAction>(args);

			RemoveSelf();
		}
	}
}
