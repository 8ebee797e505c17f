/*
 * Scene references for the suspend popup: the confirm and cancel buttons and its header.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event16052701SuspendPopupView : Brirezo.Core.View
    {
        public Button ConfirmButton;
        public Button CancelButton;
        public PopupHeader header;
    }
}
