/*
 * Holds scene references for the class-up effect: the LWF player, the CanvasGroup that fades in
 * the job icons and names, and the button that skips or continues.
 */
namespace Brirezo.Views
{
    using UnityEngine;
    using UnityEngine.UI;

    using Brirezo.Core;
    using Brirezo.Components;
    using Or.UI;

    public class AllUnitClassupEffectView : View
    {
        #region Unity Serialize fields

        public LWFPlayer classup;

        public CanvasGroup group;
        public Button button;
        public JobIcon prevIcon;
        public JobIcon nextIcon;
        public Text prevName;
        public Text nextName;
        #endregion
    }
}
