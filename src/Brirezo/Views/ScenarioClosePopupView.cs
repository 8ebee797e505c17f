/*
 * Holds the header and the two buttons that ScenarioClosePopupAction wires to its result.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class ScenarioClosePopupView : Brirezo.Core.View
    {
        public PopupHeader header;
        public Button cancelButton;
        public Button closeButton;
    }
}
