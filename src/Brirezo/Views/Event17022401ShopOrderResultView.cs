/*
 * Widgets for the purchase-complete popup; caution is turned on only for entries of type 4, and
 * both buttons close the popup.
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
    /// 発注完了
    /// </summary>
    public class Event17022401ShopOrderResultView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Button confirmButton;
        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;

        public GameObject caution;
    }
}
