/*
 * Scene references for the purchase result popup: two closing buttons and the item's name,
 * quantity, category and icon.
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
    public class ShopOrderResultView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Button confirmButton;
        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
    }
}
