/*
 * Inspector references for the exchange confirmation popup; purchase and poor are alternative
 * panels the action toggles, and the poor_ fields show total cost against held points.
 */
namespace Brirezo.Views
{
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Components.UI;
    using Brirezo.Helpers;

    public class Event16042201ShopOrderEventPointConfirmView : Brirezo.Core.View
    {
        public Button cancelButton;

        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
        public Text description;
        public Button orderButton;
        public NumericText price;

        public GameObject purchase;

        public GameObject poor;
        public NumericText poor_price;
        public NumericText poor_currentPrice;
    }
}
