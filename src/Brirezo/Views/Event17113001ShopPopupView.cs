/*
 * References for the event shop popup: the scroll list and its layout parent, the event point
 * counter, the header with its close button, and the ShopItem prefab cloned for each lineup entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	public class Event17113001ShopPopupView : Brirezo.Core.View {
		public GameObject tradeItem;					// ShopPopupの値は全てここで管理
		public Brirezo.Components.UI.ScrollRect scrollRect;
		public HorizontalLayoutGroup items;

		public NumericText eventPointCount;
		public PopupHeader header;
        public ResourceIndicator resource;
        public GameObject ShopItem;
	}
}
