/*
 * Declares only inspector-assigned references for an event screen and defines no methods. The herb
 * get, charge and max-charge buttons come with two separate OFF images. The rest are level-up and
 * quest-entry buttons, level, herb-count and time texts, supply-count texts with a failed variant,
 * and controllers for the drink counter, supply gauge, planter, monsters and rare shipments.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event17053101View : Brirezo.Core.View
	{
        public LWFPX LWF_FIRE;
		public HerbMachineController herb_machine;
		public PopupHeader header;
		public CanvasGroup mainUI;
		public GameObject effectUI;
		public UnityEngine.UI.Image titleImage;
        public Button HerbGetButton;
        /// <summary>
        /// Unlike the other buttons, this field is typed as HerbSupplyButton rather than Button.
        /// </summary>
        public HerbSupplyButton HerbChargeButton;
        public Button HerbChrageMaxButton;
        public UnityEngine.UI.Image HerbChargeButtonOFF;
        public UnityEngine.UI.Image HerbChrageMaxButtonOFF;

		public Button ChargeLvUpButton;
        public Button ProductLvUpButton;

        public Button QuestEnterButton;
        public Button SpecialQuestEnterButton;
		public Text supply_level_txt;
		public Text product_level_txt;
        public Text herbCount_txt;
        public Text time_left_min_txt;

        public Text text_maxSupplyCount;
        public Text text_maxSupplyCount_failed;
        
        public DrinkCounter drink_counter;          // 科学カウンター操作用スクリプト.

        public SupplyGauge supply_gauge;	// キャラゲージコントローラー.

		public HerbPlanterController planter;	// 農園コントローラー.
        public MonsterController monster_controller;  // モンスターコントローラー.
        public RareShipmentNotice rare_shipment_notice;  // レア種配送受取フォーム.

        public GameObject HerbStockImage;
        public Button HowtoButton;

        public CanvasGroup mainCanvas;
	}
}
