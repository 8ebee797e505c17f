/*
 * Holds the scene references the equipment tab action uses: the slot icon prefab and its parent,
 * the change and remove buttons, the replacement list, and two status panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Views.AllUnit;
using Brirezo.Models;
using UniLinq;

namespace Brirezo.Views
{
    public class AllUnitEquipTabView : Core.View
    {
        public GameObject EquipBoxIconObj;
        public Transform EquipBoxIconRoot;
        public Button changeButton;
        public Button removeButton;
        public AllUnitEquipBoxList changeList;
        public AllUnitEquipStatusPanel currentStatusPanel;
        public AllUnitEquipStatusPanel changeStatusPanel;
    }
}
