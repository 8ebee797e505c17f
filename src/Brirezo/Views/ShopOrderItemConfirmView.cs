/*
 * Scene references for the event-currency confirmation: item details, the total price with the
 * currency icon, the purchase and poor panels, and the required and held amounts with their own
 * currency icons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class ShopOrderItemConfirmView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
        public Text description;
        public Button orderButton;
        public NumericText price;
        public ImageLazyLoader priceIcon;
        public GameObject purchase;
        public GameObject poor;
        public NumericText poor_price;
        public NumericText poor_currentPrice;
        public ImageLazyLoader poorPriceIcon;
        public ImageLazyLoader poorPriceIcon2;
    }
}
