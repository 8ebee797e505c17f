/*
 * Exposes the treasure count text and the OK and Cancel buttons to the popup action.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class TreasureLimitErrorPopupView : Brirezo.Core.View
    {
        public Text treasureCount = null;
        public Button okButton= null;
        public Button cancelButton = null;
    }
}
