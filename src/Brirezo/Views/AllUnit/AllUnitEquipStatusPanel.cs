/*
 * Fills an equipment detail panel from a JSON dictionary. SetParams first hides every stat row. It
 * then shows the name, the front and back skills with their attribute icons, the base stats, the
 * effects, the anti-feature or anti-element lines, the slot expanders and the special abilities.
 * Rows are matched by comparing JSON keys with the key fields set on serialized arrays, and a row
 * is shown by activating the parent of its Text. Generated children are destroyed and re-created
 * on each call, so the panel can be refilled for different equipment, and it ends by broadcasting
 * OnArrowSpriteTimingReset to its descendants.
 */
using Brirezo.Components;
using Or.Serialization;
using System;
using System.Collections.Generic;
using Brirezo.Views.Item;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitEquipStatusPanel : MonoBehaviour
	{
		/// <summary>
		/// Maps a JSON key to the Text that shows its value; that Text's parent object is the row
		/// that gets shown or hidden.
		/// </summary>
		[Serializable]
		public class KeyValuePair
		{
			public string key;
			public Text value;
		}

		/// <summary>
		/// Maps a skill attribute number to the sprite shown next to the skill name.
		/// </summary>
		[Serializable]
		public class KeyValueSpritePair
		{
			public int key;
			public Sprite sprite;
		}

		public Text equipName;
		public KeyValuePair[] baseParams;
		public KeyValuePair[] effectParams;
		public KeyValueSpritePair[] skillAttribute;
		public GameObject skills;
        public Text frontSkillText;
        public Image frontSkillIcon;
        public Text backSkillText;
        public Image backSkillIcon;

		public ScrollRect scroll;

		public Transform scrollContent;

		public GameObject specialEffect;

		public GameObject specialEffectTextPrefab;

		public SpecialEffectParams EffectParams;

		public GameObject EquipmentAbility;
		public Expanders expanders;
		public GameObject abilityArea;
		public GameObject abilities;
		public Transform verticalGroup;
		/// <summary>
		/// Holds the ability objects created by the last call, which are destroyed at the start of
		/// the next one.
		/// </summary>
		List<GameObject> _abilities = new List<GameObject>();

		public void SetParams(JsonDictionary equipment)
		{
			// Hiding every row first means only the keys present in this equipment end up visible.
			foreach(var i in baseParams)
			{
				i.value.transform.parent.gameObject.SetActive(false);
			}
			foreach(var i in effectParams)
			{
				i.value.transform.parent.gameObject.SetActive(false);
			}
			equipName.text = (string)equipment["equipment_name"];
			scrollContent.localPosition = Vector3.zero;

			if(equipment.ContainsKey("front_skill") && equipment["front_skill"] != null)
			{
				// The skills container follows the front skill alone, and the back-skill branch
				// only toggles its own row.
				skills.SetActive(true);
				frontSkillText.transform.parent.gameObject.SetActive(true);
				frontSkillText.text = (string)equipment["front_skill"]["skill_name"];

                // An attribute of 0 hides the icon; any other value takes the sprite whose key
                // matches it.
                if ((int)equipment["front_skill"]["attribute"] != 0)
                {
					var attribute = skillAttribute.Where(i => i.key == (int)equipment["front_skill"]["attribute"]).FirstOrDefault();
                    frontSkillIcon.gameObject.SetActive(true);
                    frontSkillIcon.sprite = attribute.sprite;
                }
                else
                {
                    frontSkillIcon.gameObject.SetActive(false);
                }
			}
			else
			{
                skills.SetActive(false);
                frontSkillText.transform.parent.gameObject.SetActive(false);
			}

			if(equipment.ContainsKey("back_skill") && equipment["back_skill"] != null)
			{
			    backSkillText.transform.parent.gameObject.SetActive(true);
				backSkillText.text = (string)equipment["back_skill"]["skill_name"];

                if ((int)equipment["back_skill"]["attribute"] != 0)
                {
					var attribute = skillAttribute.Where(i => i.key == (int)equipment["back_skill"]["attribute"]).FirstOrDefault();
                    backSkillIcon.gameObject.SetActive(true);
                    backSkillIcon.sprite = attribute.sprite;
                }
                else
                {
                    backSkillIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                backSkillText.transform.parent.gameObject.SetActive(false);
            }

			// Paired stats are shown together: with attack 0 and mattack 12, both rows appear and
			// attack shows 0.
			SetParam(baseParams, equipment, "attack", "mattack");
			SetParam(baseParams, equipment, "defence", "mdefence");
			SetParam(baseParams, equipment, "accuracy", "critical");
			SetParam(baseParams, equipment, "evasion");

			if(equipment.ContainsKey("effects"))
			{
				foreach(var i in ((JsonDictionary)equipment["effects"]))
				{
					// Effect keys with no configured row are skipped.
					var target = effectParams.Where(p => i.Key == p.key).FirstOrDefault();
					if (target != null)
					{
						target.value.transform.parent.gameObject.SetActive(true);
						target.value.text = i.Value.ToString();
					}
				}
			}

            // When both keys are present, anti_features takes precedence.
            if (equipment.ContainsKey("anti_features") || equipment.ContainsKey("anti_elements"))
            {
				var anti_key = string.Empty;
				var anti_name_key = string.Empty;
				var anti_value_key = "effect_value";
				if(equipment.ContainsKey("anti_features"))
				{
					anti_key = "anti_features";
					anti_name_key = "anti_feature_name";
					EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_features);
				}
				else if(equipment.ContainsKey("anti_elements"))
				{
					anti_key = "anti_elements";
					anti_name_key = "anti_element_name";
					EffectParams.setTypeText(SpecialEffectParams.EffectTypes.anti_elements);
				}
				if(anti_key != string.Empty)
				{
					// Destroy is deferred to the end of the frame, so childCount and GetChild(i)
					// stay stable while this loop runs.
					for(int i = 0; i < verticalGroup.childCount; i++)
					{
						Destroy(verticalGroup.GetChild(i).gameObject);
					}
					// The value may be a single dictionary or a collection, and each entry becomes
					// one "name+value%" line; for example, name "Fire" and value "20" give
					// "Fire+20%".
					if(equipment[anti_key].IsDictionary)
					{
						GameObject effectText = Instantiate(specialEffectTextPrefab);
						effectText.transform.SetParent(verticalGroup, false);
						var effect_value = (string)equipment[anti_key].dictionary[anti_name_key] + "+" + (string)equipment[anti_key].dictionary[anti_value_key] + "%";
						effectText.GetComponent<Text>().text = effect_value;
					}
					if(equipment[anti_key].IsCollection)
					{
						foreach(JsonDictionary i in equipment[anti_key].collection)
						{
							GameObject effectText = Instantiate(specialEffectTextPrefab);
							effectText.transform.SetParent(verticalGroup, false);
							var effect_value = (string)i[anti_name_key] + "+" + (string)i[anti_value_key] + "%";
							effectText.GetComponent<Text>().text = effect_value;
						}
					}
					specialEffect.SetActive(true);
				}
				else
				{
					specialEffect.SetActive(false);
				}
            }
            else
            {
                specialEffect.SetActive(false);
            }

			SetExpanders(equipment);

			SetEquipmentAbilities(equipment);

			BroadcastMessage("OnArrowSpriteTimingReset");
        }

		void SetExpanders (JsonDictionary equipment)
		{
			// Expanders appear only when slot_count holds positive integer text.
			if(!isExpanderSlot(equipment))
			{
				expanders.gameObject.SetActive(false);
				return;
			}
			expanders.gameObject.SetActive(true);
			for(int i = 0; i < expanders.expanders.Length; i++)
			{
				// With slot_count 3 and five expanders, indices 0 to 2 are shown and 3 and 4 are
				// hidden; a used_slot_count of 2 then marks 0 and 1 as "select" and 2 as
				// "unselect".
				if((int)equipment["slot_count"] - 1 >= i)
				{
					expanders.expanders[i].gameObject.SetActive(true);
					if(equipment.ContainsKey("used_slot_count") && (int)equipment["used_slot_count"] > i)
					{
						expanders.expanders[i].state = "select";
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

		bool isExpanderSlot(JsonDictionary equipment)
		{
			if(!equipment.ContainsKey("slot_count")) return false;
			// slot_count is read as a string and parsed. A missing key, empty text, non-numeric
			// text, zero or a negative number all return false.
			string slot_count_str = (string)equipment["slot_count"];
			if(string.IsNullOrEmpty(slot_count_str) == true) return false;
			int slot_count_int = 0;
			if(int.TryParse(slot_count_str, out slot_count_int))
			{
				if(slot_count_int <= 0) return false;
			}
			else
			{
				return false;
			}
			return true;
		}

		void SetParam(KeyValuePair[] target, JsonDictionary equipment, params string[] keys)
		{
			// If any of the listed keys is positive, every row configured for those keys is shown;
			// listed keys without a row are ignored.
			if (keys.Any(i => (int)equipment[i] > 0))
			{
				var targetParams = target.Where(i => keys.Any(j => j == i.key)).ToArray();
				foreach(var i in targetParams)
				{
					i.value.transform.parent.gameObject.SetActive(true);
					i.value.text = equipment[i.key].ToString();
				}
			}
		}

		void SetEquipmentAbilities(JsonDictionary equipment)
		{
			// Old instances are removed before the early return, so equipment without "specials"
			// shows no abilities.
			_abilities.ForEach(Destroy);
			_abilities.Clear();
			abilityArea.SetActive(false);
			if(!equipment.ContainsKey("specials")) return;
			JsonCollection specials = (JsonCollection)equipment["specials"];
			
			foreach(JsonDictionary special in specials)
			{
				GameObject instance = null;
				instance = Instantiate(EquipmentAbility);
				instance.transform.SetParent(abilities.transform, false);
				EquipmentAbility script = instance.GetComponent<EquipmentAbility>();
				script.SetItem(special, "text");
				_abilities.Add(instance);
				// The area becomes visible only once at least one special exists, so an empty
				// collection keeps it hidden.
				abilityArea.SetActive(true);
			}
		}
	}
}
