/*
 * Public fields are wired up in the Unity inspector. The confirm action fills them in OnViewLoad,
 * hides one price-type element per currency, and toggles alert_text and orderButton every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event17113001ShopOrderEventPointConfirmView : Brirezo.Core.View
    {
        // キャンセルボタン
        public Button cancelButton;
        // アイテム名テキスト
        public Text itemName;
        // 購入個数
        public NumericText quantity;
        // アイテム名の左隣にあるやつ
        public ImageSelector category;
        // アイテムアイコン
        public ImageLazyLoader itemIcon;
        // 購入するやつ
        public Button orderButton;
        // 消費するポイント
        public NumericText price;
        public GameObject purchase;
        // 所持不足時のテキスト
        public Text alert_text;
        // 必要となるポイントのタイプ欄
        public GameObject priceTypeSelector;
        // 必要となるポイントのアイコン
        public ImageLazyLoader priceTypeIcon;
        // その他のアレ
        public Text description;
    }
}
