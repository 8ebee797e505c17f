/*
 * Shows a preview of a publicity item. On view load it stores the passed Args and fills the
 * company name, the two word sprites and the character image. Everything but the character image
 * is set at once; that image arrives later through an async bundle load. OnViewAdd plays a
 * paper-slide sound and wires the close button to remove this action.
 */
using System.Collections;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;


namespace Brirezo.Views
{
	public class PublicityPreviewAction : Action<PublicityPreviewView>
	{
		private Args m_args;

		public PublicityPreviewAction()
		{

		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			Initialized();
			yield break;
		}

		private void OnViewAdd()
		{
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PAPER_SLIDE);
			view.closeButton.onClick.AddListener(() => { OnClickCloseButton(); });
		}

		private void Initialized()
		{
			var status = engine.user.status;
			// A renamed user shows the stored company name. Otherwise the label is built from the
			// nickname with a fixed suffix.
			view.companyName.text = status.isRenamed ?
				status.companyName :
				string.Format("{0}さんの会社", status.nickName);

			// Each dictionary passed in Args is expected to hold an integer image_id, which is
			// unboxed with a direct cast.
			view.wordSprite.Initialize((int)m_args.wordInfo["image_id"]);
			view.wordSuffixSprite.Initialize((int)m_args.wordSuffixInfo["image_id"]);

			var request = new ParallelRequest();
			string path = ImageHelper.GetCharaFullPath((int)m_args.cardInfo["card_id"]);
			// The sprite is set only when the callback runs, and OnViewLoad ends with yield break
			// without waiting for it. So charaImg can be empty or stale right after load.
			request.LoadBundleAssetAsync<Sprite>(path, (p, s) =>
			{
				view.charaImg.sprite = s;
			});
			request.Request();
		}

		private void OnClickCloseButton()
		{
			RemoveSelf();
		}

		public class Args : ActionArgs
		{
			public readonly JsonDictionary cardInfo;
			public readonly JsonDictionary wordInfo;
			public readonly JsonDictionary wordSuffixInfo;

			public Args(
				JsonDictionary card,
				JsonDictionary wordInfo,
				JsonDictionary wordSuffixInfo
			)
			{
				this.cardInfo = card;
				this.wordInfo = wordInfo;
				this.wordSuffixInfo = wordSuffixInfo;
			}
		}
	}
}
