/*
 * Holds the widgets the event-point confirm action fills: item details, the total price, and two
 * panels, purchase and poor, of which the action shows one.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17042801ShopOrderEventPointConfirmView : Brirezo.Core.View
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

        /// <summary>
        /// Shortfall panel, shown when the total exceeds the player's event points.
        /// </summary>
        public GameObject poor;
        public NumericText poor_price;
        public NumericText poor_currentPrice;
    }
}
