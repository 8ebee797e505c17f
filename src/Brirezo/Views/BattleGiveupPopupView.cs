/*
 * Holds the give-up popup's widgets. There are two sets of prize count labels: a dungeon set that
 * includes platinum and a set for other quests. Two arrays are indexed by quest type, and two
 * alternative popup bodies exist, one with rule text and one without.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
    public class BattleGiveupPopupView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Button cancelButton;
        public Button giveupButton;        
        public Text prizeGoldNumUI;
        public Text prizeSilverNumUI;
        public Text prizeBronzeNumUI;
        public Text DungeonPrizePlatinumNumUI;
        public Text DungeonPrizeGoldNumUI;
        public Text DungeonPrizeSilverNumUI;
        public Text DungeonPrizeBronzeNumUI;
        /// <summary>
        /// Texts and PrizeBoxes are indexed by BattleGiveupPopupAction.QuestType values, so their
        /// order must follow that enum.
        /// </summary>
        public GameObject[] Texts;
        public GameObject[] PrizeBoxes;

        public GameObject PopupBaseMiddle;

        public GameObject PopupRuleBaseMiddle;
        public GameObject Buttons;
        public Text WinCondition;
        public Text LoseCondition;
    }
}
