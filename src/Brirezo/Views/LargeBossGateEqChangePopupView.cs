/*
 * Holds the Unity references that LargeBossGateEqChangePopupAction uses: the buttons on the main
 * and reset confirm panels, the equipment icon and name, the type button template and the
 * container it is cloned into, and the main, effect and reset confirm panels it switches between.
 */
using Brirezo.Components;
using Brirezo.Core;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class LargeBossGateEqChangePopupView : Brirezo.Core.View
    {
        public Button confirmButton;
        public Button cancelButton;
        public Button ResetConfirmButton;
        public Button ResetCancelButton;

        public GameObject ItemIcon;

        public Text text_equipment_name;

        public RectTransform TypeSelectListRectT;
        public GameObject TypeSelectButtonsObj;
        
        public GameObject GrowItemIcon;

        public GameObject MainPopup;
        public GameObject EffectPopup;
        public GameObject ResetConfirmPopup;

        public LWFPX lwfReset;

        public GameObject caution_Lv0;
        public GameObject caution_Reset;

        public PopupHeader header;
    }
}
