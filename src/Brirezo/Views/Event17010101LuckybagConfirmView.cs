/*
 * Confirmation popup view with needed and owned counts and a title for the owned count. It has
 * separate stone and gold icon objects for each count, a general caution and a gold-specific
 * caution, and two order buttons.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	public class Event17010101LuckybagConfirmView : Brirezo.Core.View {
		public PopupHeader	 header;
		public ImageSelector itemIcon;
		public Text			 itemName;
		public Text			 needCount;
		public Text			 haveCount;
		public Text			 haveTitle;
		public GameObject	 haveStone;
		public GameObject	 needStone;
		public GameObject	 haveGold;
		public GameObject	 needGold;
		public GameObject	 caution;
		public GameObject	 goldCaution;
		public Button		 itemOrderButton;
        public Button        spOrderButton;
	}
}
