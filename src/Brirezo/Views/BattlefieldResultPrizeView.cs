/*
 * Holds the prize screen parts: the title, next button, exp counter, content area for PrizeIcon
 * children, the info popup and the prefab used for extra icons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views.BattlefieldResult;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	
	public class BattlefieldResultPrizeView : Brirezo.Core.View {
		
		public BattlefieldResultTitle resultTitle;
		public Button nextButton;
		public CountAnimator valueExpUI;
		public RectTransform content;
		public InfoPopup infoPopupUI;
		public PrizeIcon prizeIconPrefab;
	}
}
