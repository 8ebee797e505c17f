/*
 * Shows the event guide popup: it lazy-loads the how-to image and reports close-button clicks
 * through ClickCloseButtonEvent, leaving the removal to its subscriber.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015HalloweenGuideAction : Action<Event2015HalloweenGuideView>
    {
        private const string GUIDE_IMAGE_PATH = "Views/Event2015HalloweenView/Images/howto.png";

        public event System.Action ClickCloseButtonEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.header.rightButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());

            view.image.GetComponent<ImageLazyLoader>().Load(GUIDE_IMAGE_PATH);

            yield break;
        }

        private void OnClickCloseButton()
        {
            // Raised without a null check, so a subscriber must be attached before the close
            // button is clicked.
            ClickCloseButtonEvent();
        }
    }
}
