using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    /// <summary>
    /// イベント報酬(アイテムのみ）インターフェースで取得した結果を確認するだけのポップアップ用
    /// </summary>
    public class EventItemGetPopupView : Brirezo.Core.View
    {
        // 背景
        public PopupHeader header;

        // アイテムのアイコン
        public ImageLazyLoader icon;
        // アイテムのアイコン　シャイン・ストーンのため
        public UnityEngine.UI.Image StoneIcon;

        // アイテムの名称
        public Text itemName;

        // アイテムのタイプ
        public ImageSelector itemType;

        // アイテムの数
        public Text itemCount;

        // 表示を消すボタン
        public Button button;
    }
}
