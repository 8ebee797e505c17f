/*
 * Inspector references that the shop popup action uses: the row prefab and its container, the
 * scroll area, the point counter, and the header with its back button.
 */
using Brirezo.Core;
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class Event16102801ShopPopupView : Brirezo.Core.View
    {
        public GameObject tradeItem;
        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;
        public Brirezo.Components.UI.NumericText eventPointCount;
        public PopupHeader header;
        public GameObject ShopItem;
    }
}
