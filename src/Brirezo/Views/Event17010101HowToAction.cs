using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	/// <summary>
	/// How-to page. The isFirstAccess flag passes through unchanged into the Result.
	/// </summary>
	public class Event17010101HowToAction : Action<Event17010101HowToView>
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
			public Result(
				bool isFirstAccess
			) {
				this.isFirstAccess = isFirstAccess;
			}
		}

		Args m_args;
		bool m_isFirstAccess;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			m_isFirstAccess = m_args.isFirstAccess;

			string path1 = ImageHelper.GetEventImagePath(17010101, "howto", ImageHelper.EventImageTypes.JPG);
			view.image.GetComponent<ImageLazyLoader>().Load(path1);

			view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnClose();
			});
			// The view stays hidden until this load ends, so the wait for the image runs on its
			// own; a failed load does not keep the popup hidden and unclosable.
			StartCoroutine(FitImage());
			yield break;
		}

		private IEnumerator FitImage()
		{
			bool isLoading = true;
			// Waits until the lazy loader has set a sprite.
			while(isLoading)
			{
				if(view.image.sprite != null)
				{
					isLoading = false;
					// The image is sized to the texture's pixel dimensions.
					view.image.rectTransform.sizeDelta = new Vector2( view.image.sprite.texture.width, view.image.sprite.texture.height );
				}
				yield return null;
			}
		}

		private void OnClose()
		{
			RemoveSelf(new Result(m_isFirstAccess));
		}
	}
}
