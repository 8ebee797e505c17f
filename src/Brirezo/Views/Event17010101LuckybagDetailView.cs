/*
 * Lucky-bag detail popup view: an icon and name, a prefab for item-name rows, and two titled lists
 * with parent transforms, one for confirmed items and one for lottery items, plus caution text, an
 * arrow and a button.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	public class Event17010101LuckybagDetailView : Brirezo.Core.View {
		public PopupHeader	 header;
		public ImageSelector itemIcon;
		public GameObject	 inItemNamePrefab;
		public GameObject    confirmList;
		public GameObject    lotteryList;
		public GameObject    arrow;
		public Text			 itemName;
		public Text			 caution;
		public Text			 confirmTitle;
		public Text			 lotteryTitle;
		public Transform	 confirmItems;
		public Transform	 lotteryItems;
		public Button		 button;
	}
}
