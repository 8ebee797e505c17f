/*
 * Holds the inspector references for BattleResultTreasurePrizeAction: the header, the next button,
 * the icon container, the info popup, the icon prefab instantiated per treasure box, and the
 * warning object toggled on load.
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
    public class BattleResultTreasurePrizeView : Brirezo.Core.View
    {
        // クエスト情報.
        public BattleResult.ResultQuestTitle resultTitle;
        public Button nextButton;
        public RectTransform content;
        public InfoPopup infoPopupUI;
        public PrizeIcon prizeIconPrefab;

		public GameObject warningText;
    }
}
