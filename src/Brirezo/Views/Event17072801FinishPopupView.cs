/*
 * Holds references for the bake result popup: three sibling window groups, each with its own
 * confirm button and skip-count label, of which the action activates one. The equipment group
 * pairs a before window and an after window for comparison.
 */
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17072801FinishPopupView : Brirezo.Core.View
    {
        public GameObject EquipmentWindowObj;
        public Button confirmButton;
        public FinishEquipment BeforeWindow ;
        public FinishEquipment AfterWindow ;
        public GameObject ItemWindowObj;
        public Button ItemConfirmButton;
        public FinishItem ItemWindow;
        public GameObject StoneWindowObj;
        public Button StoneConfirmButton;
        public FinishStone StoneWindow;
        public Text text_skipMagic_Item;
        public Text text_skipMagic_Equipment;
        public Text text_skipMagic_Stone;
        public GameObject skipMagic_Items;
        public GameObject skipMagic_Equipments;
        public GameObject skipMagic_Stones;
    }
}
