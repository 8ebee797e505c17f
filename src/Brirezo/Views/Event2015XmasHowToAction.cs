/*
 * Shows a how-to popup with a fixed guide image, loaded lazily from a set path, and the header's
 * right button removes the popup.
 */
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event2015XmasHowToAction : Brirezo.Core.Action<Event2015XmasHowToView>
    {
        /// <summary>
        /// Path handed as is to ImageLazyLoader.Load.
        /// </summary>
        private const string GUIDE_IMAGE_PATH = "Views/Event2015XmasView/images/howto.png";

        public Event2015XmasHowToAction ()
        {
        }

        protected override IEnumerator OnViewLoad (Brirezo.Core.ViewLoadEvent eventData)
        {
            // 閉じるボタン押下
            view.header.rightButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnClickCloseButton();
                });

            view.image.GetComponent<ImageLazyLoader>().Load(GUIDE_IMAGE_PATH);

            yield break;
        }

        void OnClickCloseButton()
        {
            RemoveSelf ();
        }
    }
}
