/*
 * Inspector references for the shop popup: row prefab, scroll area, the layout group rows are
 * parented to, and the points counter.
 */
namespace Brirezo.Views
{
    using UnityEngine;
    using UnityEngine.UI;

    using Brirezo.Components;
    using Brirezo.Components.UI;
    using Brirezo.View.Event16042201;

    public class Event16042201ShopPopupView : Brirezo.Core.View
    {
        public GameObject ShopItem;
        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;

        public NumericText eventPointCount;

        public PopupHeader header;

        public GameObject tradeItem;
    }
}
