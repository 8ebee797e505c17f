/*
 * Holds the scenario skip popup's header, cancel button and skip button for
 * BattleScenarioSkipPopupAction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class BattleScenarioSkipPopupView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Button cancelButton;
        public Button skipButton;
    }
}
