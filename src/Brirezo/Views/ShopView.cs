/*
 * Scene references for the shop screen: a ShopItem object, a scroll rect over a horizontal row of
 * items, an event tab prefab with its tab group and canvas group, and a popup header with its own
 * canvas group.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class ShopView : Brirezo.Core.View
    {
        public GameObject ShopItem ;
        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;
        public GameObject eventTabPrefab;
        public CanvasGroup tabCanvasGroup;
        public PopupHeader header;
        public CanvasGroup headerGroup;
        public Transform tabGroup;
    }
}
