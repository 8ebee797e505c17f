/*
 * Holds the fields for the magic purchase confirm popup, including the sufficient panel with its
 * price and the insufficient panel with the price and the current balance.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossShopOrderMagicConfirmView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Text itemName;
        public NumericText quantity;

        public ImageSelector category;
        public ImageLazyLoader itemIcon;

        public Text description;

        public Button orderButton;

        /// <summary>
        /// Only one of purchase and poor is active at a time, depending on whether the balance
        /// covers the price.
        /// </summary>
        public GameObject purchase;
        public NumericText purchase_magic;

        public GameObject poor;
        public NumericText poor_magic;

        public NumericText poor_currentMagic;
    }
}
