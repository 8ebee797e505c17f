/*
 * Holds the lose popup's header, three buttons, and the recovery and buy texts that
 * BattleLosePopupAction swaps according to the user's magic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class BattleLosePopupView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Button giveupButton;
        public Button recoveryButton;
        public Button buyButton;
        public Text recoveryText;
        public Text buyText;        
	}
}
