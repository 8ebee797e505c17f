/*
 * Holds the player power popup's header, its recovery, buy and cancel buttons, and the two title
 * objects that ChangeTitle swaps.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class BattlePlayerPowerPopupView : Brirezo.Core.View
    {
		public Brirezo.Components.PopupHeader header;
        public Button recoveryButton;
        public Button buyButton;
        public Button cancelButton;
        public GameObject Title_Battle;
        public GameObject Title_LargeBoss;
	}
}
