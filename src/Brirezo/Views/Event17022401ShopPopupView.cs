/*
 * Widgets for the event shop popup. ShopItem is the row prefab placed under items, and headerGroup
 * is the CanvasGroup whose raycasts are blocked during an order.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17022401ShopPopupView : Brirezo.Core.View
    {
        public GameObject tradeItem;
        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;
        public NumericText eventPointCount;
        
        new public PopupHeader header;
        public CanvasGroup headerGroup;

        public GameObject ShopItem;
    }
}
