/*
 * Scene references for the money confirmation: item details, the total price, the purchase and
 * poor panels, and the required and current money.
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
    public class ShopOrderMoneyConfirmView : Brirezo.Core.View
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
