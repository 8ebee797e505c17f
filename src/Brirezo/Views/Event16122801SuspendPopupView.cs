/*
 * Scene references for the two-choice confirmation popup: confirm and cancel buttons and the
 * header with its close button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event16122801SuspendPopupView : Brirezo.Core.View
    {
        public Button            ConfirmButton;
        public Button            CancelButton;
        public PopupHeader       header;
    }
}
