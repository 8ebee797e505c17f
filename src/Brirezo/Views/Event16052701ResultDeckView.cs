/*
 * Holds the deck result screen's references: the floor count label, the next button and the unit
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.BattleResult;

namespace Brirezo.Views
{
	public class Event16052701ResultDeckView : Brirezo.Core.View
	{
		public Text txt_FloorCount;
		public Button nextButton;
		public UnitPanels unitPanels;
	}
}
