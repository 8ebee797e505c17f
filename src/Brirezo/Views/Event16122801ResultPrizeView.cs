/*
 * Holds the prize result screen's references: floor text, next button, six count-up displays for
 * experience, money and four resources, the content area that parents prize icons, the info popup,
 * and the icon prefab copied when more icons are needed.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.BattleResult;
using UnityEngine;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event16122801ResultPrizeView : Brirezo.Core.View 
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
