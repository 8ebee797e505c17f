/*
 * Holds the header and the how-to, quest, territory, dedication, trade and buy buttons. It also
 * holds a territory state image selector and an item prefab with its content parent.
 */
using UnityEngine;
using Brirezo.Core;
using Or;
using Brirezo.Components;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearView : Brirezo.Core.View 
	{
		public PopupHeader header;
		public Button howToButton;

		public Button questButton;
		public Button territoryButton;
		public Button dedicationButton;
		public Button tradeButton;

		public Button spBuyButton;

		public ImageSelector territoryStateImg;

		public GameObject itemPrefab;
		public Transform content;
	}
}
