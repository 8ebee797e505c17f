/*
 * Holds scene references for the class-up confirmation popup, which AllUnitClassupConfirmAction
 * fills with the required item and the gold cost.
 */
namespace Brirezo.Views
{
	using UnityEngine;
	using UnityEngine.UI;
	using Brirezo.Core;
    using Brirezo.Components;
    using Brirezo.Helpers;

    public class AllUnitClassupConfirmView : View
    {
        #region unity serialize

        public PopupHeader header;
        public ImageLazyLoader needItemIcon;
        public Text needItemName;
        public Text needItemValue;
        public Text needGoldValue;
        public Button classupButton;

		#endregion
    }
}
