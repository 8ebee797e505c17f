/*
 * Holds the fields for the money purchase confirm popup, including the sufficient panel and the
 * insufficient panel with the price and the current balance.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossShopOrderMoneyConfirmView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Text itemName;
        public NumericText quantity;

        public ImageSelector category;
        public ImageLazyLoader itemIcon;

        public Text description;

        public Button orderButton;
        public NumericText price;

        /// <summary>
        /// Either purchase or poor is shown, depending on whether the money covers the price.
        /// </summary>
        public GameObject purchase;

        public GameObject poor;
        public NumericText poor_price;

        public NumericText poor_currentPrice;
    }
}
