/*
 * References for the large-boss shop screen: an item prefab, a scroll area with a horizontal row
 * of items, and a header with its canvas group.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossShopView : Brirezo.Core.View
    {
        public GameObject ShopItem;

        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;
        public PopupHeader header;
        public CanvasGroup headerGroup;
    }
}
