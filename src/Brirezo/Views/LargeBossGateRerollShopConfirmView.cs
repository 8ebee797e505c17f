/*
 * Holds the confirm popup's widgets: the icon, item name and count texts, two purchase panels that
 * the action shows one at a time depending on the user's magic, and the close header.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class LargeBossGateRerollShopConfirmView : Brirezo.Core.View
    {
        //アイコン画像
        public ImageLazyLoader icon;
        //アイテム名     
        public Text txt_itemName;
        //個数
        public Text txt_itemCount;
        //----満たしている時-----
        public ResourceFoodShop.Sufficiency sufficiency;
        //----不足の時-----
        public ResourceFoodShop.Shortage shortage;
        //----閉じるのトップボタン-----
        public PopupHeader header;
    }
}
