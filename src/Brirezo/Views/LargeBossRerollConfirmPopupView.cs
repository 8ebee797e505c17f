/*
 * Scene references for the reroll confirmation popup. LargeBossRerollConfirmPopupAction fills the
 * count texts, shows either text_Caution or text_RerollNot, and listens to the confirm and cancel
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;

using UI = Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class LargeBossRerollConfirmPopupView : Brirezo.Core.View
    {
        public GameObject RerollConfirmPopup;
        public Button RerollConfirmButton;
        public Button RerollCancelButton;
        public UI.NumericText text_needRerollCount;
        public Text text_CanRerollCount;
        public UI.NumericText text_haveItemCount;
        public GameObject text_Caution;
        public GameObject text_RerollNot;
    }
}
