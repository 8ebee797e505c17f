using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// Shows the event's how-to image, and returns isFirstAccess to the caller when closed.
    /// </summary>
    public class Event16052701HowToPopupAction : Action<Event16052701HowToPopupView>
    {
        private Args m_args;
        private bool m_isFirstAccess;

        public class Args : ActionArgs
        {
            public readonly bool isFirstAccess;
            public Args(bool isFirstAccess)
            {
                this.isFirstAccess = isFirstAccess;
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

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            m_isFirstAccess = m_args.isFirstAccess;

            string path = ImageHelper.GetEventImagePath(16052701, "howto", ImageHelper.EventImageTypes.PNG);
            ((Component)view.howToImage).GetComponent<ImageLazyLoader>().Load(path);

            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
            // The view stays hidden until this load ends, so the wait for the image runs on its
            // own; a failed load does not keep the popup hidden and unclosable.
            StartCoroutine(FitImage());
            yield break;
        }

        private IEnumerator FitImage()
        {
            bool isLoading = true;

            // Waits one frame at a time until the lazy loader assigns a sprite.
            while (isLoading)
            {
                if (view.howToImage.sprite != null)
                {
                    isLoading = false;
                    // The image is sized to the texture's pixel size so it is not stretched.
                    view.howToImage.rectTransform.sizeDelta = new Vector2(view.howToImage.sprite.texture.width, view.howToImage.sprite.texture.height);
                }
                yield return null;
            }
            yield break;
        }

        private void OnClose()
        {
            RemoveSelf(new Result(m_isFirstAccess));
        }
    }
}
