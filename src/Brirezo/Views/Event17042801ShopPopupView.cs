/*
 * Holds the shop popup's widgets: the scroll area, the layout group that parents the rows, the
 * event-point counter, the header with its close button, and the row template the action clones.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// Item Shop Popup View
    /// </summary>
    public class Event17042801ShopPopupView : Brirezo.Core.View
    {
        // View Objects in Store
        public GameObject tradeItem;
        public Brirezo.Components.UI.ScrollRect scrollRect;
        public HorizontalLayoutGroup items;
        
        public NumericText eventPointCount;
        public PopupHeader header;

        /// <summary>
        /// Template for each row; it must carry an Event17042801ShopItem component.
        /// </summary>
        public GameObject ShopItem;

    }
}
