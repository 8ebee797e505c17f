/*
 * Holds the prize result screen's references: the floor label, the next button, six counters for
 * exp, money and four materials, the icon container, the info popup and the icon prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;


namespace Brirezo.Views
{
	public class Event16052701ResultPrizeView : Brirezo.Core.View
	{
		public Text txt_FloorCount;
		public Button nextButton;
		public CountAnimator valueExpUI;
		public CountAnimator valueMoneyUI;
		public CountAnimator valueFoodUI;
		public CountAnimator valueWoodUI;
		public CountAnimator valueStoneUI;
		public CountAnimator valueIronUI;
		public RectTransform content;
		public InfoPopup infoPopupUI;
		public PrizeIcon prizeIconPrefab;
	}
}
