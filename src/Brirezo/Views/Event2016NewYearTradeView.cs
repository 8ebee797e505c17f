/*
 * Holds the trade item prefab, the scroll rect and horizontal layout for the list, the mochi and
 * ticket count texts, the header and the top button.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearTradeView : Brirezo.Core.View 
	{
		public GameObject tradeItem;

		public Brirezo.Components.UI.ScrollRect scrollRect;
		public HorizontalLayoutGroup items;

		public Text mochiCount;
		public Text ticketCount;

		public PopupHeader header;

		public Button topButton;
	}
}
