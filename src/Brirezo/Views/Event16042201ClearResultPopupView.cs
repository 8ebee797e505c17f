/*
 * Holds the references that Event16042201ClearResultPopupAction fills: item name, quantity, lazily
 * loaded icon and description, plus the confirm button that closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class Event16042201ClearResultPopupView : Brirezo.Core.View
    {
        public Button confirmButton;
        public Text itemName;
        public NumericText quantity;

        public ImageLazyLoader itemIcon;
        
        public Text description_text;
        public PopupHeader header;
    }
}
