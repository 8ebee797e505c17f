/*
 * Holds the two buttons and the header that LargeBossGateNoSetCheckPopupAction subscribes to.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossGateNoSetCheckPopupView : Brirezo.Core.View
    {
        public Button ConfirmButton;
        public Button SetButton;

        public PopupHeader header;
    }
}
