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
            bool isLoading = true;
            // The loop waits frame by frame until the lazy loader assigns a sprite, then sizes the
            // image to the texture's pixel size. If loading never finishes, the close button is
            // never wired.
            while (isLoading) {
                if (view.howToImage.sprite != null)
                {
                    isLoading = false;
                    view.howToImage.rectTransform.sizeDelta = new Vector2(view.howToImage.sprite.texture.width, view.howToImage.sprite.texture.height);
                }

                yield return null;
            }

            // 閉じるボタン
            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnClose();
                });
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
