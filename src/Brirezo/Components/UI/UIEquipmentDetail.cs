/*
 * Renders one equipment record, given as a JsonDictionary, into a detail panel, and reports clicks
 * on the sell and lock buttons through SellEvent and LockEvent. SetItem is the entry point. It
 * fills the fixed widgets directly, then hands the record to helpers that rebuild the expander
 * slots, skills, standard stats, additional effect rows and special-effect text. Rows created from
 * prefabs are tracked in _properties, _expanders and _abilities, so the next call can destroy them
 * before building new ones. A null record only hides the layout and leaves the previous rows in
 * place.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.UI;
using System;
using System.Collections.Generic;
using Brirezo.Helpers;
using Brirezo.Views.Item;

namespace Brirezo.Components.UI
{
	public class UIEquipmentDetail : MonoBehaviour
	{
		#region インスペクタ
		
		#region prefab
		
		//装備プロパティ
		public GameObject EquipmentProperty;
		
		//装備プロパティ2
		public GameObject EquipmentProperty2;
		
		//装備アビリティ
		public GameObject EquipmentAbility;
		
		//枠
		public GameObject EquipExpander;
		
		#endregion

		/// <summary>
		/// Root of the whole panel. It is hidden in Awake and for a null record, and shown again by
		/// SetItem.
		/// </summary>
		public GameObject layout;
		
		// 装備アイコン
		public ImageLazyLoader icon;

		// 職業アイコン
		public JobIcon jobIcon;
		
		// 装備名
		public Text equipmentName;
		
		// 装備レベル
		public NumericText level;
		
		// 枠
		public Expanders expanders;
		
		// 発動スキル
		public GameObject skills;
		public Text frontSkill;
		public Text backSkill;
		
		// 標準プロパティ
		public UIEquipmentStandardPropertie standardProperties;
		
		// 追加プロパティ
		public GameObject additionalProperties;
		
		// 売却価格
		public NumericText price;

		// 説明ボタン
		public Button descriptionButton;
		
		// 売却ボタン
		public Button sellButton;
		
		// 説明
		public Text description;
		
		// 説明の表示エリア
		public GameObject descriptionArea;
		
		// 枠選択ボタン
		public Button expanderButton;
		
		// 枠展開時の表示エリア
		public GameObject expanderDetailPopup;

		// 枠選択時の表示エリア
		public GameObject expanderArea;
		
		public Text LargeBossEqLvText;

		public GameObject specialEffect;

		public Text specialEffectText;
		
		#endregion
		
		#region 外部イベント
		/// <summary>
		/// Raised with no arguments, so a listener must already know which item the panel is
		/// showing.
		/// </summary>
		public event Action SellEvent;
		/// <summary>
		/// Raised with no arguments when the lock button is clicked. The shown state is only
		/// updated by the next SetItem.
		/// </summary>
		public event Action LockEvent;
		#endregion

		#region インスペクタ
		public GameObject abilityArea;	//アビリティのエリア
		
		public GameObject abilities;	//アビリティ表示のエリア

		public GameObject lockButton;	//ロックボタン
		
		public SpecialEffectParams EffectParams;
		#endregion

		#region プロパティ
		#endregion

		#region フィールド
		/// <summary>
		/// Rows created for additional effects. They are destroyed and the list is cleared at the
		/// start of each SetAdditionalProperties call.
		/// </summary>
		List<GameObject> _properties = new List<GameObject>();
		/// <summary>
		/// Expander detail panels from the last SetExpanders call, kept so that the next call can
		/// destroy them.
		/// </summary>
		List<GameObject> _expanders = new List<GameObject>();
		/// <summary>
		/// Ability rows from the last SetEquipmentAbilities call, destroyed on the next call.
		/// </summary>
		List<GameObject> _abilities = new List<GameObject>();
		#endregion

		#region MonoBehaviorライフサイクル
		
		/// <summary>
		/// Listeners are added once here, so SetItem can run many times without adding handlers
		/// again. lockButton must carry a Button component.
		/// </summary>
		void Awake()
		{
			// 選択されるまで極力負荷がかからないように
			layout.SetActive(false);
			descriptionArea.SetActive(false);
			
			// イベントバインド
			sellButton.onClick.AddListener(OnClickSell);
			descriptionButton.onClick.AddListener(OnClickDescription);
			lockButton.GetComponent<Button>().onClick.AddListener(OnClickLockButton);
		}
		
		#endregion

		#region メソッド

		/// <summary>
		/// 売却イベント
		/// </summary>
		void OnClickSell()
		{
			// With no subscriber, the click is ignored.
			if (SellEvent != null) { SellEvent(); }
		}

		/// <summary>
		/// 説明表示
		/// </summary>
		void OnClickDescription()
		{
			// Toggles the description area. SetItem collapses it again for each new item.
			descriptionArea.SetActive(!descriptionArea.activeSelf);
		}

		/// <summary>
		/// ロックボタン押下
		/// </summary>
		void OnClickLockButton()
		{
			if(LockEvent != null){LockEvent();}
		}

		public void setEquipmentLevelText(){
		}
		
		/// <summary>
		/// 装備のアイテム情報を送る
		/// </summary>
		/// <param name="equipment"></param>
		public void SetItem( JsonDictionary equipment){
			// A null record hides the panel and returns before any key is read.
			if (equipment == null)
			{
				layout.SetActive(false);
				return;
			}
			
			layout.SetActive(true);
			// icon_id, job_id, equipment_name, level, price and description are read without a
			// ContainsKey check, unlike slot_count, locked or effects.
			icon.Load(ImageHelper.GetEquipmentIconPath((int)equipment["icon_id"]), -1);

			this.jobIcon.Initialize((int)equipment["job_id"]);

			equipmentName.text = (string)equipment["equipment_name"];
			level.number = (int)equipment["level"];
			price.number = (int)equipment["price"];
			description.text = (string)equipment["description"];
			
			// Popups left open from a previous item are closed, so each item opens with its
			// description and expander detail collapsed.
			descriptionArea.SetActive(false);
			expanderDetailPopup.SetActive(false);
			
			// Each helper below writes only its own widgets, so they do not depend on each other's
			// results.
			SetExpanders(equipment);
			SetSkills(equipment);
			SetStandardProperties(equipment);
			SetAdditionalProperties(equipment);
			specialEffectText.text = GetSpecialEffectText(equipment);

			#region ロックボタンの設定
			//ロックされているかどうかのフラグが存在しなければ、ボタンを表示しない
			if (equipment.ContainsKey("locked")){
				lockButton.SetActive(true);
				// The StateImage state is set to the locked value's ToString text, so the sprite
				// state names must match that text.
				lockButton.GetComponent<StateImage>().state = equipment["locked"].ToString();
			} else {
				// The button is hidden here and shown again for a later item with "locked".
				lockButton.SetActive(false);
			}
			#endregion
			
			//大迷宮ボス
			this.LargeBossEqLvText.gameObject.SetActive(false);
			// The label is hidden first for every item. It is shown only when equipment_level
			// exists and is above zero, as "Lv" followed by the value, for example "Lv3".
			if (equipment.ContainsKey ("equipment_level") && (int)equipment ["equipment_level"] > 0) {
				this.LargeBossEqLvText.gameObject.SetActive(true);
				this.LargeBossEqLvText.text = "Lv" + (string)equipment ["equipment_level"];
			}
		}
		
		/// <summary>
		/// 枠の設定
		/// </summary>
		/// <param name="equipment"></param>
		void SetExpanders(JsonDictionary equipment){
			// Destroys each panel from the previous call, and Clear drops the references to them.
			_expanders.ForEach(Destroy);
			_expanders.Clear();
			
			//枠が0なら
			if (!equipment.ContainsKey("slot_count") || int.Parse((string)equipment["slot_count"]) == 0)
			{
				//枠の表示(枠展開ボタンの画像をセットする)
				this.expanders.gameObject.SetActive(false);
				// With no slot_count key, or a count of zero, the whole expander row is hidden and
				// no panels are created.
				return;
			}
			//枠の表示(枠展開ボタンの画像をセットする)
			this.expanders.gameObject.SetActive(true);

			// Icon i is shown when i < slot_count, and it is marked "select" with a detail panel
			// when i < used_slot_count. Example: with slot_count 3, used_slot_count 1 and five
			// icons, icon 0 is "select" with a panel, icons 1 and 2 are "unselect", and icons 3
			// and 4 are hidden.
			for (var i = 0; i < expanders.expanders.Length; i++)
			{
				if (((int)equipment["slot_count"] - 1) >= i) {
					// 枠の表示(枠展開ボタンの画像をセットする)
					expanders.expanders[i].gameObject.SetActive(true);
					
					//展開してるかどうか
					if(equipment.ContainsKey("used_slot_count") && (int)equipment["used_slot_count"] > i){
						expanders.expanders[i].state = "select";
						
						GameObject instance = Instantiate(EquipExpander) as GameObject;
						instance.transform.SetParent(expanderArea.transform, false);  
						
						ExpanderDetailPanel ep = instance.GetComponent<ExpanderDetailPanel>();
						// The expanders list is indexed in the same order as the icons, so it
						// needs an entry for each used slot.
						ep.SetItem((JsonDictionary)equipment["expanders"][i]);
						
						_expanders.Add(instance);
					} else {
						expanders.expanders[i].state = "unselect";
					}
				}else{
					// 枠の表示(枠展開ボタンの画像をセットする)
					expanders.expanders[i].gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// 発動スキルを設定する
		/// </summary>
		/// <param name="equipment"></param>
		void SetSkills(JsonDictionary equipment){
			// Only front_skill is checked. back_skill is then read without its own check, so both
			// keys must appear together.
			var active = equipment.ContainsKey("front_skill");
			
			if (active)
			{
				frontSkill.text = (string)equipment["front_skill"]["skill_name"];
				backSkill.text = (string)equipment["back_skill"]["skill_name"];
			}
			
			// When there is no front_skill, the area is hidden and the two texts keep their
			// earlier values.
			skills.SetActive(active);
		}
		
		/// <summary>
		/// 装備の標準プロパティを設定する
		/// </summary>
		/// <param name="equipment"></param>
		void SetStandardProperties(JsonDictionary equipment){
			// All seven stat keys are read without a ContainsKey check.
			standardProperties.attack = (int)equipment["attack"];
			standardProperties.defence = (int)equipment["defence"];
			standardProperties.mattack = (int)equipment["mattack"];
			standardProperties.mdefence = (int)equipment["mdefence"];
			standardProperties.accuracy = (int)equipment["accuracy"];
			standardProperties.evasion = (int)equipment["evasion"];
			standardProperties.critical = (int)equipment["critical"];
		}
		
		/// <summary>
		/// 装備の追加プロパティを設定する
		/// </summary>
		/// <param name="equipment"></param>
		private void SetAdditionalProperties(JsonDictionary equipment){
			_properties.ForEach(Destroy);
			_properties.Clear();
			
			//追加プロパティがなければ何も返さない
			if (!equipment.ContainsKey("effects")) { return; }
			
			// Each effects key becomes one row. The seven standard stat keys use
			// EquipmentProperty, and any other key uses EquipmentProperty2. Example:
			// {"attack":5,"other":10} gives an EquipmentProperty row "attack" 5 and an
			// EquipmentProperty2 row "other" 10, in the dictionary's enumeration order.
			JsonDictionary effectProperties = (JsonDictionary)equipment["effects"];
			//追加プロパティがあればそれを表示する
			if (effectProperties != null)
			{
				foreach (var property in effectProperties)
				{
					GameObject instance = null;
					//標準プロパティの場合
					if (property.Key == "attack" ||
					    property.Key == "defence" ||
					    property.Key == "mattack" ||
					    property.Key == "mdefence" ||
					    property.Key == "accuracy" ||
					    property.Key == "evasion" ||
					    property.Key == "critical") {
						
						instance = Instantiate(EquipmentProperty) as GameObject;      
					}else {
						instance = Instantiate(EquipmentProperty2) as GameObject;
					}
					
					// Passing false keeps the prefab's local layout values under the
					// additionalProperties parent.
					instance.transform.SetParent(additionalProperties.transform, false);
					
					UIEquipmentPropertie propertyComponent = instance.GetComponent<UIEquipmentPropertie>();
					propertyComponent.caption = property.Key;
					propertyComponent.value = (int)property.Value;
					
					_properties.Add(instance);
				}
			}
		}

		string GetSpecialEffectText(JsonDictionary equipment){
			
			// anti_features takes precedence when both keys are present. The type label is set
			// through EffectParams before the text is built.
			if (equipment.ContainsKey("anti_features") || equipment.ContainsKey("anti_elements"))
			{
				string effectKeyName = string.Empty;
				string contentKeyName = string.Empty;
				string valueKeyName = "effect_value";
				
				if(equipment.ContainsKey("anti_features")){
					effectKeyName = "anti_features";
					contentKeyName = "anti_feature_name";
					EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_features);
				}else if(equipment.ContainsKey("anti_elements")){
					effectKeyName = "anti_elements";
					contentKeyName = "anti_element_name";
					EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_elements);
				}
				
				if(effectKeyName != string.Empty){
					specialEffect.SetActive(true);
					
					if(equipment[effectKeyName].collection.Count != 0){
						string resultString = string.Empty;
						for(var i=0; i<equipment[effectKeyName].collection.Count; i++){
							if(i == 0){
								resultString = (string)equipment[effectKeyName].collection[i][contentKeyName]+ "＋"+(string)equipment[effectKeyName].collection[i][valueKeyName]+"%";
							}else{
								resultString = resultString +"\u3000"+ (string)equipment[effectKeyName].collection[i].dictionary[contentKeyName]+ "＋"+(string)equipment[effectKeyName].collection[i][valueKeyName]+"%";
							}
						}

						return resultString;
					}
				}else{
					specialEffect.SetActive(false);
				}
			}else{
				// Without either key the area is hidden, and SetItem receives an empty string.
				specialEffect.SetActive(false);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// 装備のアビリティを設定する
		/// </summary>
		/// <param name="equipment"></param>
		private void SetEquipmentAbilities(JsonDictionary equipment){
			// The ability area is hidden first and shown again only when a row is created, so an
			// empty specials list keeps it hidden.
			_abilities.ForEach(Destroy);
			_abilities.Clear();
			abilityArea.SetActive(false);
			
			if (!equipment.ContainsKey("specials")) { return; }
			
			foreach (JsonDictionary character in (JsonCollection)equipment["specials"])
			{
				GameObject instance = null;
				instance = Instantiate(EquipmentAbility) as GameObject;      
				instance.transform.SetParent(abilities.transform, false);
				
				Brirezo.Views.Item.EquipmentAbility ep = instance.GetComponent<Brirezo.Views.Item.EquipmentAbility>();
				ep.SetItem(character, "text");
				
				_abilities.Add(instance);
				abilityArea.SetActive(true);
			}
		}

		#endregion
	}
}
