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
			bool isLoading = true;
			// Waits for the lazy loader to assign the sprite, then sizes the image to the
			// texture's pixel size. If loading never finishes, this loop does not end.
			while (isLoading) {
				if (view.howToImage.sprite != null) {
					isLoading = false;
					// ここで画像のサイズでviewのrectを調整
					view.howToImage.rectTransform.sizeDelta = new Vector2((float)view.howToImage.sprite.texture.width,(float)view.howToImage.sprite.texture.height);
				}
				yield return null;
			}
			// Close is wired only after the image loads, so the popup cannot close earlier.
			view.header.closeButton.OnClickAsObservable()
				.Subscribe (_ => {OnClose();});
		}

		private void OnClose()
		{
			RemoveSelf (new Result (m_isFirstAccess));
		}
	}
}
