/*
 * Holds the continue popup's header and its cancel and recovery buttons for
 * BattleContinuePopupAction to wire up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class BattleContinuePopupView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Button cancelButton;
        public Button recoveryButton;
    }
}
