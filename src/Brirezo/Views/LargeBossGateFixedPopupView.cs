/*
 * Holds the confirm button, main panel, stat display and the two panels that
 * LargeBossGateFixedPopupAction toggles.
 */
using Brirezo.Core;

using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossGateFixedPopupView : Brirezo.Core.View
    {
        public Button confirmButton;

        public GameObject MainPopup;

        public LargeBossEquipmentParam eqParam;

        public GameObject Panel_Saved;
        public GameObject Panel_Growth;
    }
}
