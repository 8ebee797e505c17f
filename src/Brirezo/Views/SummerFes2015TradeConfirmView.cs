/*
 * Holds the confirmation popup's widgets: item text, icon, category selector, quantity and price
 * counters, order and cancel buttons, and the poor object shown when the total exceeds the money.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class SummerFes2015TradeConfirmView : Brirezo.Core.View {
        public Button cancelButton;
        public Text itemName;
        public Brirezo.Components.UI.NumericText quantity;
        public Brirezo.Components.UI.ImageSelector category;
        public ImageLazyLoader itemIcon;
        public Text description;
        public Button orderButton;
        public Brirezo.Components.UI.NumericText price;
        public GameObject poor;
    }
}
