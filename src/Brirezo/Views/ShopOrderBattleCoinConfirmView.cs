/*
 * Scene references that ShopOrderBattleCoinConfirmAction fills and toggles: item details, the
 * total price, the purchase and poor panels it switches between, and the required and current
 * battle coins shown when the user cannot afford the order.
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
    public class ShopOrderBattleCoinConfirmView : Brirezo.Core.View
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
