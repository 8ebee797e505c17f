/*
 * References for the purchase result popup: two buttons that both close it, item name, quantity,
 * category image, icon, and a caution object shown for one item type.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event17113001ShopOrderResultView : Brirezo.Core.View
    {
        // キャンセルボタン
        public Button cancelButton;
        // 戻るボタン
        public Button confirmButton;
        // アイテム名
        public Text itemName;
        // 購入個数
        public NumericText quantity;

        public ImageSelector category;

        public ImageLazyLoader itemIcon;

        public GameObject caution;
    }
}
