/*
 * Fills an equipment detail view from a JsonDictionary record and passes sell and lock clicks on
 * to listeners. SetItem is the entry point: on null it hides the layout, otherwise it writes the
 * header fields and then calls the Set* helpers, each reading its own keys from the record. The
 * helpers that spawn rows from prefabs (expander cards, effect rows, ability rows) first destroy
 * the rows they made on the previous call. They track those rows in private lists, so SetItem can
 * be called again on the same panel. SetItem also hides the description area and expander popup,
 * which buttons toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using Brirezo.Components;

namespace Brirezo.Views.Item
{
    public class EquipmentDetailPanel : DetailPanel
    {
        /// <summary>
        /// Prefab for effect rows whose key is one of the seven standard stats; EquipmentProperty2
        /// is used for every other key, and both must carry an EquipmentProperty component because
        /// the same GetComponent call configures them.
        /// </summary>
        public GameObject EquipmentProperty;
        public GameObject EquipmentProperty2;
        //汎用スキル
        public GameObject EquipmentAbility;


        /// <summary>
        /// Prefab for one expander card, instantiated under expanderArea for each used slot; it
        /// must carry an ExpanderDetailPanel component.
        /// </summary>
        public GameObject EquipExpander;

        public GameObject layout;
        public ImageLazyLoader icon;
        public JobIcon jobIcon;
        public UnityEngine.UI.Text equipmentName;
        public NumericText level;
        /// <summary>
        /// Slot indicators; SetExpanders shows the first slot_count of them and hides the rest.
        /// </summary>
        public Expanders expanders;

        public GameObject skills;
        public UnityEngine.UI.Text frontSkill;
        public UnityEngine.UI.Text backSkill;
        public EquipmentStandardProperties standardProperties;
        public GameObject additionalProperties;
        public NumericText price;

        public UnityEngine.UI.Button descriptionButton;
        public UnityEngine.UI.Button sellButton;
        public UnityEngine.UI.Text description;
        public GameObject descriptionArea;

        public UnityEngine.UI.Button expanderButton;
        public GameObject expanderDetailPopup;
        public GameObject expanderArea;

        //ボス武器レベル
        public UnityEngine.UI.Text LargeBossEqLvText;

        public GameObject specialEffect;
        public UnityEngine.UI.Text specialEffectText;

        public GameObject abilityArea;
        public GameObject abilities;

        public GameObject lockButton;

        /// <summary>
        /// Receives the effect type, anti_features or anti_elements, that GetSpecialEffectText
        /// picks from the record.
        /// </summary>
        public SpecialEffectParams EffectParams;

        /// <summary>
        /// Raised with no arguments when the sell button is clicked; the item itself is not passed
        /// along.
        /// </summary>
        public event Action SellEvent;
        public event Action LockEvent;


        /// <summary>
        /// Rows spawned by the latest SetItem call, kept so the next call can destroy them before
        /// building new ones.
        /// </summary>
        List<GameObject> _properties = new List<GameObject>();
        List<GameObject> _expanders = new List<GameObject>();
        List<GameObject> _abilities = new List<GameObject>();

        /// <summary>
        /// The layout starts hidden, so nothing shows until SetItem receives a record; listeners
        /// are added once here, and lockButton must have a Button component for GetComponent to
        /// succeed.
        /// </summary>
        private void Awake()
        {
            layout.SetActive(false);
            descriptionArea.SetActive(false);

            sellButton.onClick.AddListener(OnClickSell);
            descriptionButton.onClick.AddListener(OnClickDescription);
            expanderButton.onClick.AddListener(OnClickExpander);
            lockButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickLockButton);

        }

        void OnClickSell()
        {
            // An event with no subscribers is null, so the check avoids invoking nothing.
            if (SellEvent != null)
            {
                SellEvent();
            }
        }
        void OnClickDescription()
        {
            descriptionArea.SetActive(!descriptionArea.activeSelf);
        }
        void OnClickExpander()
        {
            expanderDetailPopup.SetActive(!expanderDetailPopup.activeSelf);
        }

        void OnClickLockButton()
        {
            if (LockEvent != null)
            {
                LockEvent();
            }
        }

        public void setEquipmentLevelText()
        {
            
        }

        /// <summary>
        /// Reads icon_id, job_id, equipment_name, level, price, description and the seven stat keys
        /// without checks, so they must be present; slot_count, front_skill, effects, anti_features
        /// or anti_elements, specials, locked and equipment_level are optional and their sections
        /// are hidden or skipped when absent.
        /// </summary>
        public override void SetItem(JsonDictionary equipment)
        {
            if (equipment == null)
            {
                layout.SetActive(false);
                return;
            }
            layout.SetActive(true);
            icon.Load(ImageHelper.GetEquipmentIconPath((int)equipment["icon_id"]));
            jobIcon.Initialize((int)equipment["job_id"]);
            equipmentName.text = (string)equipment["equipment_name"];
            level.number       = (int)equipment["level"];
            price.number       = (int)equipment["price"];
            description.text   = (string)equipment["description"];
            // Collapse the toggled areas so an open description or popup from the previous item
            // does not carry over.
            descriptionArea.SetActive(false);
            expanderDetailPopup.SetActive(false);
            SetExpanders(equipment);
            SetSkills(equipment);
            SetStandardProperties(equipment);
            SetAdditionalProperties(equipment);
            specialEffectText.text = GetSpecialEffectText(equipment);
            SetEquipmentAbilities(equipment);
            if( equipment.ContainsKey("locked")){
                // The StateImage gets the string form of locked, so its state names must match
                // that text.
                lockButton.GetComponent<Or.UI.StateImage>().state = equipment["locked"].ToString();
            } else {
                lockButton.SetActive(false);
            }
            
            //LargeBossEqLvText
            this.LargeBossEqLvText.gameObject.SetActive(false);
            // The boss level label is hidden first and shown only when equipment_level exists and
            // is above zero; a value of 3 gives the text Lv3.
            if(equipment.ContainsKey("equipment_level") && (int)equipment["equipment_level"] > 0 ){
                LargeBossEqLvText.gameObject.SetActive(true);
                LargeBossEqLvText.text = "Lv" + (string)equipment["equipment_level"];
            }
        }


        /// <summary>
        /// Marks the first used_slot_count indicators as selected and builds one
        /// ExpanderDetailPanel per used slot from the matching entry of the expanders list.
        /// </summary>
        void SetExpanders(JsonDictionary equipment)
        {
            _expanders.ForEach(Destroy);
            _expanders.Clear();

            // A missing or zero slot_count hides both the indicator row and the button that opens
            // the popup.
            if (!equipment.ContainsKey("slot_count") || int.Parse((string)equipment["slot_count"]) == 0)
            {
                expanders.gameObject.SetActive(false);
                expanderButton.gameObject.SetActive(false);
                return;
            }
            expanders.gameObject.SetActive(true);
            expanderButton.gameObject.SetActive(true);

            // Example: with 5 indicators, slot_count 3 and used_slot_count 2, indicators 0 and 1
            // are select with two cards built, indicator 2 is unselect, and 3 and 4 are hidden;
            // slots past the indicator array's length are not shown.
            for (int i = 0; i < expanders.expanders.Length; i++)
            {
                if ((int)equipment["slot_count"] - 1 >= i)
                {
                    expanders.expanders[i].gameObject.SetActive(true);
                    if (equipment.ContainsKey("used_slot_count") && (int)equipment["used_slot_count"] > i)
                    {
                        expanders.expanders[i].state = "select";

                        var obj = Instantiate(EquipExpander);
                        obj.transform.SetParent(expanderArea.transform, false);
                        ExpanderDetailPanel panel = obj.GetComponent<ExpanderDetailPanel>();
                        // The expanders list needs at least used_slot_count entries, in slot
                        // order.
                        panel.SetItem((JsonDictionary)equipment["expanders"][i]);
                        _expanders.Add(obj);
                    }
                    else
                    {
                        expanders.expanders[i].state = "unselect";
                    }
                }
                else
                {
                    expanders.expanders[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only front_skill is checked; when it exists back_skill is read too, so a record must
        /// carry both or neither.
        /// </summary>
        void SetSkills(JsonDictionary equipment)
        {
            bool has_skills = equipment.ContainsKey("front_skill");
            if (has_skills)
            {
                frontSkill.text = (string)equipment["front_skill"]["skill_name"];
                backSkill.text  = (string)equipment["back_skill"]["skill_name"];

            }
            skills.SetActive(has_skills);
        }

        /// <summary>
        /// All seven stats are read without key checks, so each must be in the record.
        /// </summary>
        void SetStandardProperties(JsonDictionary equipment)
        {
            standardProperties.attack    = (int)equipment["attack"];
            standardProperties.defence   = (int)equipment["defence"];
            standardProperties.mattack   = (int)equipment["mattack"];
            standardProperties.mdefence  = (int)equipment["mdefence"];
            standardProperties.accuracy  = (int)equipment["accuracy"];
            standardProperties.evasion   = (int)equipment["evasion"];
            standardProperties.critical  = (int)equipment["critical"];
        }

        /// <summary>
        /// Builds one row per entry of the effects dictionary, in its enumeration order; the
        /// caption is the raw key, which the row's ImageSelector uses to choose its image.
        /// </summary>
        void SetAdditionalProperties(JsonDictionary equipment)
        {
            _properties.ForEach(Destroy);
            _properties.Clear();

            if (!equipment.ContainsKey("effects"))
            {
                return;
            }
            var properties = (JsonDictionary)equipment["effects"];
            if (properties != null)
            {
                foreach (var pair in properties)
                {
                    GameObject obj = null;
                    // Standard stat keys share one prefab; any other key falls through to
                    // EquipmentProperty2.
                    if (pair.Key == "attack" || pair.Key == "defence" || pair.Key == "mattack" || pair.Key == "mdefence" || pair.Key == "accuracy" || pair.Key == "evasion" || pair.Key == "critical")
                    {
                        //汎用(１/２共通)
                        obj = Instantiate(this.EquipmentProperty);
                    }
                    else
                    {
                        obj = Instantiate(EquipmentProperty2);
                    }

                    obj.transform.SetParent(additionalProperties.transform, false);
                    var panel = obj.GetComponent<EquipmentProperty>();
                        panel.caption = (string)pair.Key;
                    panel.value   = (int)pair.Value;
                    _properties.Add(obj);
                }
            }
        }
        string GetSpecialEffectText(JsonDictionary equipment){
            
            var text = string.Empty;   
            if (equipment.ContainsKey("anti_features") || equipment.ContainsKey("anti_elements"))
            {
                string key = String.Empty; 
                string subKey = String.Empty;
                string valueKey = "effect_value"; 
                if(equipment.ContainsKey("anti_features")){
                    key  = "anti_features";
                    subKey = "anti_feature_name";
                    EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_features);
                }else if(equipment.ContainsKey("anti_elements")){
                    key  = "anti_elements";
                    subKey = "anti_element_name";
                    EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_elements);
                }
                if (key != String.Empty)
                {
                    specialEffect.SetActive (true);
                    var antis = equipment[key].collection;
                    if (antis.Count != 0)
                    {
                        for (int i = 0; i < antis.Count; i++)
                        {
                            if (i == 0) {
                                text = (string)antis[i][subKey] + "＋" + (string)antis[i][valueKey] +"%" ;
                            } else {
                                text = text + "　" + (string)antis[i].dictionary[subKey] + "＋" + (string)antis[i][valueKey] + "%" ;
                            }
                        }
                        return text;
                    }
                }
                else
                {
                    specialEffect.SetActive(false);
                }
            }
            else
            {
                specialEffect.SetActive (false);
            }
                return string.Empty;
        }

        void SetEquipmentAbilities(JsonDictionary equipment)
        {
        
            // Ability area starts hidden and is turned on once the first row is built, so it stays
            // hidden when specials is missing or empty; every row here is drawn in text mode.
            _abilities.ForEach(Destroy);
            _abilities.Clear();
            abilityArea.SetActive (false);
 
            if(!equipment.ContainsKey("specials")){
                return;
            }
            var abDatas = (JsonCollection)equipment["specials"];

            foreach(JsonDictionary abData in abDatas){
                GameObject obj = null;
                
                obj = Instantiate(this.EquipmentAbility) ;
                obj.transform.SetParent(abilities.transform, false);
                var panel = obj.GetComponent<EquipmentAbility>();
                panel.SetItem(abData,"text");
                
                _abilities.Add(obj);
                abilityArea.SetActive (true);
            }
             
        }

    }
}
