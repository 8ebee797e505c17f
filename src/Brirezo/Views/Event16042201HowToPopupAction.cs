using System.Collections;
using Or.DI;
using Or.UI;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
    /// <summary>
    /// How-to popup. It echoes isFirstAccess back in its Result, so the caller can continue the
    /// first-visit flow once it closes.
    /// </summary>
    public class Event16042201HowToPopupAction : Action<Event16042201HowToPopupView>
    {
        private Args m_args;
        private bool m_isFirstAccess;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {   
            m_args = eventData.args as Args;
            m_isFirstAccess = m_args.isFirstAccess;

            var path1= ImageHelper.GetEventImagePath(16042201, "howto", ImageHelper.EventImageTypes.PNG);
            view.howToImage.GetComponent<ImageLazyLoader>().Load(path1);
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
            // The view stays hidden until this load ends, so the wait for the image runs on its
            // own; a failed load does not keep the popup hidden and unclosable.
            StartCoroutine(FitImage());
            yield break;
        }

        private IEnumerator FitImage()
        {
            // Waits until the lazy loader assigns a sprite, then sizes the image to the texture's
            // pixel size.
            bool isLoading = true;
            while (isLoading)
            {
                if (view.howToImage.sprite != null) {
                    isLoading = false;
                
                    view.howToImage.rectTransform.sizeDelta = new Vector2(view.howToImage.sprite.texture.width, view.howToImage.sprite.texture.height);
                }

                yield return null;
            }
        }

        private void OnClose() {
            RemoveSelf(new Result(m_isFirstAccess));
        }

        public class Args : ActionArgs {
            public readonly bool isFirstAccess;

            public Args(bool isFirstAccess) {
                this.isFirstAccess = isFirstAccess;
            }
        }
        
        public class Result : ActionResult {
            public bool isFirstAccess;

            public Result(bool isFirstAccess) {
                this.isFirstAccess = isFirstAccess;
            }
        }
    }
}
