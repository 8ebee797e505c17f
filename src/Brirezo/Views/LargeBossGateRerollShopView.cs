/*
 * Holds the reroll shop popup's widgets: needed and owned item counts, the selected lineup entry's
 * quantity and magic cost, the minus, plus and replace buttons, and the close header.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Models;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class LargeBossGateRerollShopView : Brirezo.Core.View
    {
        public Text NeedCount;//今回のエクスチェンジに必要なアイテム数
        public Text HaveCount;//今回のエクスチェンジにしようできるアイテム数
        public Text buyCount;//購入可能数
        public Text magicNeedCount;//必要なマジック数

        //押すとか
        public Button minusButton;
        public Button plusButton;
        public Button replaceButton;

        //戻るボタン
        public PopupHeader header;
    }
}
