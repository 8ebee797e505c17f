/*
 * Scene references for the return notice popup: its confirm button and a PopupHeader component.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class LargeBossReturnPopupView : Brirezo.Core.View
    {
        public Button ConfirmButton;
        public PopupHeader header;
    }
}
