/*
 * Shows a guide image loaded lazily from a fixed path and removes itself when the header's right
 * button is tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Extensions;
namespace Brirezo.Views
{
    public class Event2016ValentineHowToAction : Action<Event2016ValentineHowToView>
    {
        private const string GUIDE_IMAGE_PATH = "Views/Event2016ValentineView/image/howto.png";

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            view.header.rightButton.OnClickAsObservable ().Subscribe (_ => {
                OnClickCloseButton ();
            });
            // The image object must carry an ImageLazyLoader.
            view.image.GetComponent<ImageLazyLoader>().Load (GUIDE_IMAGE_PATH);
            yield break;
        }

        void OnClickCloseButton ()
        {
            RemoveSelf ();
        }

    }
}
