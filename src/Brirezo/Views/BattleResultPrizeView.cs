/*
 * Holds the inspector references used by BattleResultPrizeAction: the header, the next button and
 * six count-up fields for experience and resources. It also holds the content container for prize
 * icons, the info popup, and the icon prefab instantiated when existing icons run out.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class BattleResultPrizeView : Brirezo.Core.View
    {
        // クエスト情報.
        public BattleResult.ResultQuestTitle resultTitle;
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
