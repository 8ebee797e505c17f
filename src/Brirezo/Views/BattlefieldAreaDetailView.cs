/*
 * Holds the scene references for the area detail popup, filled by BattlefieldAreaDetailAction.
 * bossIcons is indexed by each level's boss card list.
 */
namespace Brirezo.Views
{
	using Brirezo.Core;
	using Brirezo.Helpers;
	using Brirezo.Components;
	using Brirezo.Components.UI;
	using UnityEngine;
	using UnityEngine.UI;
	using Brirezo.Views.BattlefieldTop;
	using Or.UI;

	public class BattlefieldAreaDetailView : View {
		public AreaLevelSelector areaLevelSelector;
		public ImageSelector areaName;
		public ImageLazyLoader[] bossIcons;
		public BattlefieldEnterButton enterButton;
		public NumericText maxBattleCount;
		public NumericText roundCount;
		public NumericText level;
		public Button closeButton;
		public Unit unit;
		public LWFPlayer buttonPlayer;
    }
}
