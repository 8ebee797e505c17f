/*
 * Holds the Inspector-assigned references of the menu screen, which MenuAction reads and wires.
 * These are the navigation buttons, the badge objects it toggles, the templates it copies into the
 * left column, and the scroll parts it disables when that column is short.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// メニュー
    /// </summary>
    public class MenuView : Core.View
    {
        public PopupHeader header;
        public Button BannerButton;
        public Button questButton;
        public Button battleFieldButton;
        public Button territoryButton;
        public Button charaButton;
        public Button formationButton;
        public Button composeButton;
        /// <summary>
        /// Must carry a LeftAreaButton, which MenuAction uses to show the dungeon defcon badge.
        /// </summary>
        public Button dungeonButton;
        public Button itemButton;
        public Button gachaButton;
        public Button faqButton;
        public Button missionButton;
        public Button mailButton;
        public Button serialcodeButton;
        public Button collectionButton;
        public Button informationButton;
        public Button optionButton;
        public Button shopButton;
        public Button guideButton;
        public Button transmigrationButton;
        public Button titleButton;
        public Button ruleButton;
        public Button inquiryButton;
        public Button breakdownButton;
	    public Button RankingButton;
		public Button AchievementButton;

        // お知らせ
        public UnityEngine.GameObject mailInformation;
        /// <summary>
        /// Like mailInformation, these are badges that MenuAction shows or hides from dispatcher
        /// counts and flags.
        /// </summary>
        public UnityEngine.GameObject gachaInformation;
        public UnityEngine.GameObject missionInformation;
        public UnityEngine.GameObject shopInformation;

        public UnityEngine.Transform content;
        
        /// <summary>
        /// Templates that MenuAction instantiates under LeftContentRoot. EventButtonObj needs a
        /// LeftAreaButton, and BossShopButtonObj needs a LeftAreaBossShopButton.
        /// </summary>
        public UnityEngine.GameObject EventButtonObj;
        public UnityEngine.GameObject BossShopButtonObj;
        /// <summary>
        /// Placeholder shown only when no left-column button was added.
        /// </summary>
        public UnityEngine.GameObject NullButtonObj;
        public UnityEngine.Transform LeftContentRoot;
        
        /// <summary>
        /// Disabled, with LeftMenuArrow hidden, when the left column holds at most one added
        /// button.
        /// </summary>
        public UnityEngine.UI.ScrollRect LeftMenuScrollRect;
        public UnityEngine.GameObject LeftMenuArrow;
    }
}
