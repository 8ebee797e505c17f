using Or.DI;
using Brirezo.Core;
using Brirezo.Services;
using System.Collections;
using Brirezo.Commands;
using Brirezo.Helpers;
using UniRx;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
	/// <summary>
	/// How-to popup. Its result carries back the first-access flag it was opened with.
	/// </summary>
	public class Event16120901HowToPopupAction : Action<Event16120901HowToPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly bool isFirstAccess;

			public Args(
				bool _isFirstAccess
			)
			{
				isFirstAccess = _isFirstAccess;
			}
		}
		
		public class Result : ActionResult
		{
			public bool isFirstAccess;

			public Result(bool isFirstAccess)
			{
				this.isFirstAccess = isFirstAccess;
			}
		}

		private Args m_args;

		private bool m_isFirstAccess = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			// This assumes args are always passed. Null args would throw here.
			m_isFirstAccess = m_args.isFirstAccess;
			var howtoImagePath = ImageHelper.GetEventImagePath( 16120901, "howto", ImageHelper.EventImageTypes.JPG);
			view.howToImage.GetComponent<ImageLazyLoader>().Load(howtoImagePath);
			view.header.closeButton.OnClickAsObservable()
				.Subscribe (_ => {OnClose();});
			// The view stays hidden until this load ends, so the wait for the image runs on its
			// own; a failed load does not keep the popup hidden and unclosable.
			StartCoroutine(FitImage());
			yield break;
		}

		private IEnumerator FitImage()
		{
			bool isLoading = true;
			// Waits for the lazy loader to assign the sprite, then sizes the image to the
			// texture's pixel size.
			while (isLoading) {
				if (view.howToImage.sprite != null) {
					isLoading = false;
					// ここで画像のサイズでviewのrectを調整
					view.howToImage.rectTransform.sizeDelta = new Vector2((float)view.howToImage.sprite.texture.width,(float)view.howToImage.sprite.texture.height);
				}
				yield return null;
			}
		}

		private void OnClose()
		{
			RemoveSelf (new Result (m_isFirstAccess));
		}
	}
}
