/*
 * Holds the buttons, item name, quantity, category selector and icon loader for the large-boss
 * order result popup.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossShopOrderResultView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Button confirmButton;
        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
    }
}
