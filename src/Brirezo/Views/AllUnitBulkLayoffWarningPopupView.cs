/*
 * Holds scene references for the bulk-layoff warning popup: its buttons, its header, and the two
 * warning texts that the action switches on.
 */
namespace Brirezo.Views
{
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Components;
    using Brirezo.Core;

    public class AllUnitBulkLayoffWarningPopupView: View
    {
        #region unity serialize

        public Button ConfirmButton;
        public Button CancelButton;
        public PopupHeader header;
        public GameObject WarningText_Rarity;
        public GameObject WarningText_Lv;

        #endregion
    }
}
