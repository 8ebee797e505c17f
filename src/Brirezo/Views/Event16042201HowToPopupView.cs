/*
 * Holds the how-to image and popup header used by Event16042201HowToPopupAction.
 */
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event16042201HowToPopupView : Brirezo.Core.View
    {
        public Image howToImage;
        public PopupHeader header;
    }
}
