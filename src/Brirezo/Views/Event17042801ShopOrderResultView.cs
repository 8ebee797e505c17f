/*
 * Holds the widgets of the purchase result popup; both buttons close it.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17042801ShopOrderResultView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Button confirmButton;

        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
        public GameObject caution;
    }
}
