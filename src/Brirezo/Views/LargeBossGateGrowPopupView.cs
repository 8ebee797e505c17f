/*
 * Holds the references that LargeBossGateGrowPopupAction uses: the main panel with its confirm and
 * reroll buttons, the reroll count and notice texts with a text clip player, the stat display, and
 * the effect panel with its clip player and equipment icon.
 */
using Or.UI;

using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Views.Item;

namespace Brirezo.Views
{
    public class LargeBossGateGrowPopupView : Brirezo.Core.View
    {
        //デカボ+装備ポップ
        public GameObject MainPopup;
        public Button confirmButton;
        public Button rerollButton;

        //リロールペイン
        public Text text_CanRerollCount;
        public GameObject text_Caution;
        public GameObject text_RerollNot;
        public LWFPX lwfText;

        //演出ペイン
        public LargeBossEquipmentParam EqParam;

        public GameObject EffectPopup;
        public LWFPX lwfGrow;
        public GameObject GrowItemIcon;
    }
}
