/*
 * Holds the title, next button and unit panels for the per-deck result screen, with no behaviour
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views.BattlefieldResult;
using Brirezo.Components.BattleResult;

namespace Brirezo.Views {

	public class BattlefieldResultDeckView : Brirezo.Core.View {

		public BattlefieldResultTitle resultTitle;
		public Button nextButton;
		public UnitPanels unitPanels;
	}
}
