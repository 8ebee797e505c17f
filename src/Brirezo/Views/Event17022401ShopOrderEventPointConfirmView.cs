/*
 * Holds the widgets the confirm action fills: the item details, the total price, and the purchase
 * and poor panels. The action shows exactly one of those two panels, depending on whether the
 * event points cover the total.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// 発注確認
    /// </summary>
    public class Event17022401ShopOrderEventPointConfirmView : Brirezo.Core.View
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
