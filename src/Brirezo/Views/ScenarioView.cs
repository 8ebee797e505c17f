/*
 * Holds the scenario screen's scene references: end and auto buttons, the chat UI group, and the
 * quest-clear screen effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.Scenario;
using Brirezo.Components.Battle;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class ScenarioView : Brirezo.Core.View
    {
        public GiveupButton endButton;
        public FastforwardButton autoButton;
        public FastforwardButton auto2Button;
        public ScenarioChatUIGroup chatUI;
        public ScreenEffect questClearEffect;
    }
}
