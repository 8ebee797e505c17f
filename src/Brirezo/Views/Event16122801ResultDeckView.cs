/*
 * Holds the deck result screen's floor text, next button and unit panels component.
 */
using Brirezo.Components.BattleResult;
using Brirezo.Core;

using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class Event16122801ResultDeckView : Brirezo.Core.View {
		public Text txt_FloorCount;

		public Button nextButton;

		public UnitPanels unitPanels;
	}

}
