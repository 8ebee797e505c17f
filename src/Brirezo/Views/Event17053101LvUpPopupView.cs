/*
 * Scene references for the level-up popup: the confirm panel with per-category titles, level and
 * price texts, caution and buttons, and the complete panel with its message and return button.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event17053101LvUpPopupView : Brirezo.Core.View
	{
		public PopupHeader header;
		public GameObject ConfirmPopup;
		public GameObject CompletePopup;
        public GameObject[] titles;
		public Text txt_before;
		public Text txt_after;
		public Text txt_needDrink;
        public Button CancelButton;
        public Button EnterButton;
        public GameObject cautionText;		
        public Text txt_complete;
        public Button returnButton;
	}
}
