/*
 * Inspector references for the exchange result popup; both buttons close it, and caution is shown
 * only for one item type.
 */
namespace Brirezo.Views
{
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Components.UI;
    using Brirezo.Helpers;

    public class Event16042201ShopOrderResultView : Brirezo.Core.View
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
