/*
 * Holds the large boss battle screen's references, grouped as included prefab parts and outcome
 * screen effects, with no behaviour of its own. The public fields are serialized by Unity and
 * nothing here assigns them, so they are filled from the scene or prefab.
 */
using Brirezo.Battle;
using Brirezo.Components;
using Brirezo.Components.Battle;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Views.Battle;
using Brirezo.Views.LargeBoss;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using MasterService = Brirezo.Services.MasterService;

namespace Brirezo.Views
{
    public class LargeBossBattleView : Brirezo.Core.View
    {
        #region include prefabs
        public Text tacticsText;

        public GiveupButton giveupButton;

        public FastforwardButton fastforwardButton;

        public LargeBossBattleMenu battleMenu;

        public CanvasGroup deckSelectorGroup;

        public DeckSelector deckSelector;

        public Button changeDeckButton;

        public Button decideDeckButton;

        public LargeBossPowerGauge powerGauge;
        #endregion
        #region screen effects
        public ScreenEffect winEffect;

        public ScreenEffect loseEffect;

        public ScreenEffect giveupEffect;

        public ScreenEffect questClearEffect;
        #endregion
    }
}
