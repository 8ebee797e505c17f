/*
 * Holds the inspector-assigned references that BattleResultGachaAction fills in: the quest header,
 * the next button, the character image, the job icon and rank stars, the name, job and flavor
 * texts, and five numeric stat fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class BattleResultGachaView : Brirezo.Core.View
    {
        public BattleResult.ResultQuestTitle resultTitle;
        public Button nextButton;

        // ==================================================
        // View

        // キャラ絵
        public UnityEngine.UI.Image charaImage;

        // 職業情報
        public JobIcon jobIconUI;
        public JobRankStars jobRankUI;

        // ユニット情報
        public Text unitNameUI;
        public Text jobNameUI;
        public Text flavorUI;

        // ステータス
        public NumericText hpUI;
        public NumericText atkUI;
        public NumericText defUI;
        public NumericText matkUI;
        public NumericText mdefUI;
    }
}
