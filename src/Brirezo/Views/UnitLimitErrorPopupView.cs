/*
 * Holds the references for the unit-limit popup: its header, the count text, and the compose and
 * dismissal buttons.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Views;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class UnitLimitErrorPopupView : Brirezo.Core.View
    {
        public PopupHeader header;
        public Text unitCount;
        public Button composeButton;
        public Button dismissalButton;
    }
}
