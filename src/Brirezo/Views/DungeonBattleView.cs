/*
 * Holds the scene references that DungeonBattleAction drives: the tactics label filled from the
 * leader card's policy, full-screen effects, the player-skill UI and the fast-forward toggle.
 */
using Brirezo.Components;
using Brirezo.Components.Battle;
using Brirezo.Core;
using Brirezo.Views.Battle;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class DungeonBattleView : Brirezo.Core.View
	{
		public Text tacticsText;

		/// <summary>
		/// DungeonBattleAction plays loseEffect on a loss and giveupEffect on a give-up.
		/// </summary>
		public ScreenEffect winEffect;
		public ScreenEffect loseEffect;
		public ScreenEffect escapeEffect;
		public ScreenEffect finishEffect;
		public ScreenEffect giveupEffect;

		public PlayerSkillUIGroup playerSkillUI;
		public FastforwardButton fastforwardButton;
	}
}
