/*
 * Holds the round confirm popup's header, cancel button and withdrawal button for
 * BattleRoundConfirmPopupAction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class BattleRoundConfirmPopupView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Button cancelButton;
        public Button withdrawalButton;
    }
}
