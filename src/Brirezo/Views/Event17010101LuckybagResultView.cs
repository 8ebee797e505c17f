/*
 * Result view with an item icon and name, a prefab and content transform for listing item names,
 * an arrow and a button.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	public class Event17010101LuckybagResultView : Brirezo.Core.View {
		public ImageSelector itemIcon;
		public Text			 itemName;
		public GameObject	 inItemNamePrefab;
		public Transform	 content;
		public Button		 button;
		public GameObject	 arrow;
	}
}
