/*
 * Shows one card's details in the unit info tab: header, stats, ability, equipment bonuses, boss
 * skills and action buttons. SetCard is the single entry point; a null card hides the four main
 * groups and returns, otherwise it fills every section from the Card, rebuilds the equipment bonus
 * displays through SetEquipmentsEffects, sets the boss skill icons through SetSkill and finally
 * runs the two unlock checks that read the user status from the Engine. The instantiated equipment
 * ability rows are kept in _abilities so the next call can destroy them before building new ones.
 */
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views.Item;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class AllUnitInfoTabView : Brirezo.Core.View
	{
		/* === InspectorからInjectionされるフィールド === */
		public GameObject headerGroup;
		public GameObject statusGroup;
		public GameObject buttonLeftGroup;
		public GameObject buttonRightGroup;
		public GameObject abilityGroup;
		public GameObject equipmentAbility;
		public GameObject statusPage1;
		public GameObject statusPage2;
		//Header
		public Image       charaIcon;  
		public CardNameIndicator charaName;
		public UnitExpGauge expGauge;
		public Text        className;     // 役職名
		public JobIcon     jobIcon;
		public ExtIcons    extIcon;    	// 拡張カード
		//Status
		public Text        atkText;         // 物理攻撃力 
		public Text        matkText;        // 魔法攻撃力
		public Text        hpText;          // HP
		public Text        defText;         // 物理防御
		public Text        mdefText;        // 魔法防御
		public Text        strText;         // 筋力
		public Text        pieText;         // 信仰
		public Text        intText;         // 知力
		public Text        dexText;         // 器用
		public Text        vitText;         // 生命
		public Text        lukText;         // 幸運
		public Text        agiText;         // 速さ
		public Text        frontSkillText;  // 前衛スキル
		public Text        backSkillText;   // 後衛スキル
		public Text        policyText;      // 方針名
		public Text        bossPolicyText;  // ボスの方針
		public Image       bossPolicyTitle; // ボスの方針名
		//Ability
		public Text        abilityDetail;   // 個性の説明
		public Text        abilityName;     // 個性名
		//Equipment
		public GameObject antiFeatures;	    // アンチ特性の表示部分
		public Text        antiFeaturesText;// アンチ特性のテキスト
		public GameObject antiElements;	    // アンチ属性の表示部分
		public Text        antiElementsText;// アンチ属性のテキスト
		public GameObject equipmentsAbilityArea;//装備効果の表示部分
		public GameObject equipmentsAbilities;
		//Buttons(右側)
		public Toggle		lockButton;
		public Toggle		secretaryButton;
		public Button		transmigrationButton;
		public Button		synthesisButton;
		public Button       layoffButton;
		public Button		abilityButton;
		//Status1Button(左側)
		public Button		Page1Button;
		public Button		Page2Button;

		// ボスのスキル
		public Components.UI.ImageSelector LargeBossFrontSkillIcon;
		public Components.UI.ImageSelector LargeBossBackSkillIcon;

		public enum LargeBossType {
			BEFORE_EVENT, // 7/31以前
			NOTDEBUT,     // 7/31~ 大英雄前
			DEBUT,        // 大英雄以降
		};

		/* === このViewの持ち情報 === */
		public void SetCard(Card card, LargeBossType largebossType = LargeBossType.BEFORE_EVENT)
		{
			// A null card hides header, status and both button groups and returns; otherwise all
			// four are shown again before being filled, so a later non-null call undoes the
			// hiding.
			if (card == null) {
				headerGroup.SetActive(false);
				statusGroup.SetActive(false);
				buttonLeftGroup.SetActive(false);
				buttonRightGroup.SetActive(false);
				return ;
			}

			headerGroup.SetActive(true);
			statusGroup.SetActive(true);
			buttonLeftGroup.SetActive(true);
			buttonRightGroup.SetActive(true);

			var job = card.GetJob();
			//Header設定
			charaIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)card.cardId));
			charaName.Change(card);
			expGauge.exp         = (int)card.exp;
			expGauge.gaugeValue  = card.expRatio; 
			expGauge.lv          = (int)card.level; 
			expGauge.tint        = card.tintExpGauge;
			className.text       = job.jobName.ToString();
			jobIcon.Initialize(card.jobId);
			expGauge.jobRankStars.Refresh(card.jobRank, card.maxJobRank);
			extIcon.Refresh(card.extensionCount, card.maxExtensionCount);
			//Status設定
			atkText.text         = card.attack.ToString();
			matkText.text        = card.mattack.ToString();
			hpText.text          = card.maxHp.ToString();
			defText.text         = card.defence.ToString();
			mdefText.text        = card.mdefence.ToString();
			strText.text         = card.str.ToString();
			pieText.text         = card.pie.ToString();
			intText.text         = card.inte.ToString();
			dexText.text         = card.dex.ToString();
			vitText.text         = card.vit.ToString();
			lukText.text         = card.luk.ToString();
			agiText.text         = card.agi.ToString();
			frontSkillText.text  = card.GetFrontSkillName();
			backSkillText.text   = card.GetBackSkillName();
			policyText.text      = card.policyName;
			bossPolicyText.text  = card.BossPolicyName;

			//ability
			abilityGroup.SetActive(false);
			// The ability group is hidden on every call just above; the ability button is shown
			// only when the card carries an ability dictionary, whose ability_name and description
			// strings fill the two labels.
			if(card.cardAbility == null){
				abilityButton.gameObject.SetActive(false);
			}else{
				abilityName.text     = (string)card.cardAbility["ability_name"];
				abilityDetail.text   = (string)card.cardAbility["description"];
				abilityButton.gameObject.SetActive(true);
			}

			SetEquipmentsEffects(card.equipments);

			//boss_policy
			switch( largebossType ){
				// default falls through to the disabled colours, so only DEBUT draws the boss
				// policy text and title in white; every other value, including out-of-range ones,
				// greys them to half brightness.
				default:
				case LargeBossType.BEFORE_EVENT:
				case LargeBossType.NOTDEBUT:
					bossPolicyText.color  = policyTextColor_disable;
					bossPolicyTitle.color = policyTextColor_disable;
					break;

				case LargeBossType.DEBUT:
					bossPolicyText.color  = policyTextColor_enable;
					bossPolicyTitle.color = policyTextColor_enable;
					break;
			}

			// Toggles mirror the card's flags and the layoff and transmigration buttons are
			// clickable only when the card allows it; whether the secretary and transmigration
			// buttons are visible at all is decided afterwards by the two unlock checks.
			secretaryButton.isOn = card.mainCard;
			lockButton.isOn = card.locked;
			layoffButton.interactable = card.canLayoff;
			transmigrationButton.interactable = card.canCareerUp;

			SetSkill(card,largebossType);

			UnlockMainCard();
			UnlockTransmigration();
		}

		// 個体の大英雄スキルを設定
		void SetSkill(Card card, LargeBossType bossType){
			// Each boss skill icon is hidden first and shown again only when the weapon dictionary
			// has a non-null front_skill or back_skill entry whose attribute is non-zero; the
			// attribute as a string becomes the ImageSelector key, e.g. attribute 2 selects key
			// "2".
			LargeBossFrontSkillIcon.gameObject.SetActive(false);
			if( card.weapon.ContainsKey("front_skill") && card.weapon["front_skill"] != null ){
				if( (int)card.weapon["front_skill"]["attribute"] != 0 ){
					LargeBossFrontSkillIcon.gameObject.SetActive(true);
					LargeBossFrontSkillIcon.selectedKey = card.weapon["front_skill"]["attribute"].ToString();
				}
			}

			LargeBossBackSkillIcon.gameObject.SetActive(false);
			if( card.weapon.ContainsKey("back_skill") && card.weapon["back_skill"] != null ){
				if( (int)card.weapon["back_skill"]["attribute"] != 0 ){
					LargeBossBackSkillIcon.gameObject.SetActive(true);
					LargeBossBackSkillIcon.selectedKey = card.weapon["back_skill"]["attribute"].ToString();
				}
			}
		}

		/* === プロパティ === */
		private Color policyTextColor_disable = new Color(0.5f,0.5f,0.5f,1f);
		private Color policyTextColor_enable  = new Color(1f,1f,1f,1f);
		
		/// <summary>
		/// Equipment ability rows created by the last SetEquipmentsEffects call, kept so the next
		/// call can destroy them before building new rows.
		/// </summary>
		private List<GameObject> _abilities = new List<GameObject>();

		//アンチタイプの設定
		private void SetEquipmentsEffects(JsonCollection equipments)
		{
			// All three areas start hidden and are switched on only when some equipment
			// contributes to them, so a card without equipment bonuses shows none of them.
			antiFeatures.gameObject.SetActive(false);
			antiElements.gameObject.SetActive(false);
			equipmentsAbilityArea.gameObject.SetActive(false);
			
			// Destroy only queues each old row for removal at the end of the frame; clearing the
			// list drops the references so no row is destroyed twice.
			_abilities.ForEach(Destroy);
			_abilities.Clear();
			
			//装備効果特性 特性タイプ毎に値の合算を行う
			//装備効果属性 属性タイプ毎に値の合算を行う
			//dictionary
			JsonDictionary antifeaturesDictionary = new JsonDictionary();
			// Running totals per type across all equipment: anti features keyed by the feature
			// value, anti elements by element_type, each entry holding a display name and an
			// effect_value.
			JsonDictionary antielementsDictionary = new JsonDictionary();
			//装備効果 色んな装備からSpecialの項目を確認し、種類ごとに値の合算を行う
			Dictionary <string, Or.Serialization.JsonDictionary> specialsDictionary = new Dictionary<string, Or.Serialization.JsonDictionary>();
			
			foreach (JsonDictionary equip  in equipments)
			{
				if (equip.ContainsKey("anti_features"))
				{
					var antifeatures = (JsonCollection)equip["anti_features"];
					//装備ごとに特性のアンチタイプ特性タイプ毎に値の合算を行う
					foreach (JsonDictionary tmpAntifeatures in antifeatures)
					{
						//特性タイプのコレクションの中から重複するタイプがあったら値の合算
						//無かったらそのままコレクションに代入。
						if (antifeaturesDictionary.ContainsKey((string)tmpAntifeatures["feature"]))
						{
							// A repeated type adds its effect_value to the stored total, both
							// parsed as int; e.g. 10 and 5 from two pieces of equipment become 15,
							// later shown as name＋15%.
							var value = new JsonObject(int.Parse(antifeaturesDictionary[(string)tmpAntifeatures["feature"]]["effect_value"].ToString()) + int.Parse(tmpAntifeatures["effect_value"].ToString()));
						   	antifeaturesDictionary[(string)tmpAntifeatures["feature"]]["effect_value"] = value;
						}else
						{
							// The first occurrence of a type stores a new entry with the name and
							// value strings copied from this equipment.
							var antifeaturesDict = new Dictionary<string, string>();
							antifeaturesDict["anti_feature_name"] = (string)tmpAntifeatures["anti_feature_name"];
							antifeaturesDict["effect_value"] = (string)tmpAntifeatures["effect_value"];
							antifeaturesDictionary.AddObject((string)tmpAntifeatures["feature"],antifeaturesDict);
						}
					}
				}
				//特性表示
				if (antifeaturesDictionary!=null && antifeaturesDictionary.Count > 0)
				{
					// This display step runs inside the equipment loop, so the text is rewritten
					// after each piece and ends up showing the totals after the last one; entries
					// are joined with a full-width space.
					antiFeatures.gameObject.SetActive(true);
					var antifeaturesList = new List<string>();
					
					foreach(var row in antifeaturesDictionary)
					{
						antifeaturesList.Add((string)row.Value["anti_feature_name"]+"＋"+(string)row.Value["effect_value"]+"%");
                    }
					
					antiFeaturesText.text = string.Join("　", antifeaturesList.ToArray());
				}

				//属性も同様。
				if (equip.ContainsKey("anti_elements"))
				{
					// Anti elements follow the same summing as anti features, keyed by
					// element_type and named by anti_element_name.
					var antielements = (JsonCollection)equip["anti_elements"];
					foreach (JsonDictionary tmpAntiElem in antielements)
					{
						if (antielementsDictionary.ContainsKey((string)tmpAntiElem["element_type"]))
						{
							var value = new JsonObject(int.Parse(antielementsDictionary[(string)tmpAntiElem["element_type"]]["effect_value"].ToString()) + int.Parse(tmpAntiElem["effect_value"].ToString()));
						   	antielementsDictionary[(string)tmpAntiElem["element_type"]]["effect_value"] = value;
						}else
						{
							var antielementsDict = new Dictionary<string, string>();
							antielementsDict["anti_element_name"] = (string)tmpAntiElem["anti_element_name"];
							antielementsDict["effect_value"] = (string)tmpAntiElem["effect_value"];
							antielementsDictionary.AddObject((string)tmpAntiElem["element_type"],antielementsDict);
						}
					}
				}
				//属性表示
				if (antielementsDictionary!=null && antielementsDictionary.Count > 0)
				{
					antiElements.gameObject.SetActive(true);
					var antielementsList = new List<string>();
					
					foreach(var row in antielementsDictionary)
					{
						antielementsList.Add((string)row.Value["anti_element_name"]+"＋"+(string)row.Value["effect_value"]+"%");
                    }
					antiElementsText.text = string.Join("　", antielementsList.ToArray());
				}
				if (equip.ContainsKey("specials"))
				{
					//装備品ごとにスペシャルを確認して種類ごとにSort
					foreach( JsonDictionary specials in equip["specials"].collection)
					{
						var display_status = specials["param_type_name"].ToString();
						if (specialsDictionary.ContainsKey(display_status))
						{
							// A repeated special type replaces the stored entry with a new one:
							// the int values are summed and display_status keeps its text up to
							// the first plus sign with the new total after it, e.g. "X+3" plus a
							// second 2 gives value 5 and "X+5"; the stored display_status must
							// contain a plus sign, or Remove throws.
							var specialsCard = new JsonDictionary();
							var value = int.Parse((string)specialsDictionary[display_status]["value"] ) + int.Parse((string) specials["value"]);
							var ds = specialsDictionary[display_status]["display_status"].ToString();
							specialsCard.Add("value", new JsonObject(value));
							specialsCard.Add("display_status", new JsonObject( ds.Remove(ds.IndexOf("+")) +"+"+ value.ToString()));
							specialsCard.Add("param_type_name", new JsonObject(display_status));
							specialsDictionary.Remove(display_status);
							specialsDictionary.Add(display_status,specialsCard);
						}else{
							specialsDictionary.Add(display_status,specials);
						}
					}
				}
			}

			// One row is instantiated from the equipmentAbility template per merged special type,
			// parented without keeping its world position, filled through SetItem with the "icon"
			// key and recorded in _abilities.
			if (specialsDictionary!=null && specialsDictionary.Count > 0)
			{
				equipmentsAbilityArea.gameObject.SetActive(true);
				foreach (var row in specialsDictionary)
				{
					GameObject ability_obj = null;
					ability_obj = Instantiate(equipmentAbility);
					ability_obj.transform.SetParent(equipmentsAbilities.transform, false);
					var script = ability_obj.GetComponent<EquipmentAbility>();
					script.SetItem(row.Value, "icon");
					_abilities.Add(ability_obj);
				}
			}
		}

		//秘書（護衛隊長）アンロック要求
		public void UnlockMainCard()
		{
			// The secretary toggle is visible only while the user's status reports effect 5;
			// card.mainCard, set earlier, decides only whether it is on.
			var user = Container.Get<Engine>().user;
			secretaryButton.gameObject.SetActive(user.status.HasEffect(5));
		}

		//転生アンロック要求
		public void UnlockTransmigration()
		{
			// The transmigration button is shown only once the user status marks transmigration as
			// opened; card.canCareerUp, set earlier, decides only whether it can be clicked.
			var user = Container.Get<Engine>().user;
			transmigrationButton.gameObject.SetActive(user.status.isTransmigrationOpened);
		}
	}
}
