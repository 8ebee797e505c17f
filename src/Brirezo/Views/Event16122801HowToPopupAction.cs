using System.Collections;
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UniRx;
using Or.DI;

using Brirezo.Helpers;

namespace Brirezo.Views
{
    /// <summary>
    /// This popup shows the event's how-to image and echoes isFirstAccess back in its Result.
    /// </summary>
    public class Event16122801HowToPopupAction : Action<Event16122801HowToPopupView>
    {
        public new class Args : ActionArgs
        {
            public readonly bool isFirstAccess;

            public Args(bool isFirstAccess)
            {
                this.isFirstAccess = isFirstAccess;
            }
        }

        public new class Result : ActionResult
        {
            public bool isFirstAccess;

            public Result(bool isFirstAccess)
            {
                this.isFirstAccess = isFirstAccess;
            }
        }

        Args m_args;
        bool m_isFirstAccess;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            m_isFirstAccess = m_args.isFirstAccess;

            string EventPath = ImageHelper.GetEventImagePath(16122801, "howto", ImageHelper.EventImageTypes.JPG);
            view.howToImage.GetComponent<Brirezo.Helpers.ImageLazyLoader> ().Load (EventPath);
            // 閉じるボタン
            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => {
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
            // The loop waits frame by frame until the lazy loader assigns a sprite, then sizes the
            // image to the texture's pixel size.
            while (isLoading) {
                if (view.howToImage.sprite != null)
                {
                    isLoading = false;
                    view.howToImage.rectTransform.sizeDelta = new Vector2(view.howToImage.sprite.texture.width, view.howToImage.sprite.texture.height);
                }

                yield return null;
            }
        }

        /// 閉じるボタンを押したさいの処理
        void OnClose()
        {
            // The first-access flag is returned so the caller can tell the initial display apart
            // from later views.
            RemoveSelf(new Result(m_isFirstAccess));
        }
    }
}
