/*
 * Shows the detail panel for a selected expander with its selected runes. SetItem is the entry
 * point: it hides the panel when no expander is given, otherwise merges every rune's params into
 * m_runeEffects and then computes capacity and the cost range from expander and rune data. It then
 * rebuilds the stat rows and the ability rows from that merged table. SetRuneEffects must run
 * first, because capacity, CalcParam, SetProperties and SetSpecialEffect all read m_runeEffects
 * and the m_isMultiply and m_isCapacity flags it sets.
 */
using System;
using System.Linq;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Views.Item;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Brirezo.Views.Territory
{
    public class ExpanderStrongDetailPanel : MonoBehaviour
    {
        //====================================================
        // ## prefab
        //====================================================

        public GameObject ExpanderProperty;
        /// <summary>
        /// Row prefab for the second stat group; rows from both this and ExpanderProperty are read
        /// through the ExpanderProperty component.
        /// </summary>
        public GameObject ExpanderProperty2;
        /// <summary>
        /// Row prefab for special effects; it must carry an EquipmentAbility component, which
        /// SetSpecialEffect fills.
        /// </summary>
        public GameObject ExpanderAbility;

        //====================================================
        // ## viewのUIにアクセス
        //====================================================
        public GameObject layout;
        public ImageLazyLoader icon;
        public Text name;
        public Text minCost;
        public Text maxCost;
        public Text capacity;

        public GameObject extended;

        public GameObject properties;
        public GameObject abilityArea;
        public GameObject abilities;

        //====================================================
        // ## 内部メンバ変数
        //====================================================
        private int       m_capacity         = 0;

        /// <summary>
        /// Rows spawned by the previous SetItem call, kept so the next call can destroy them before
        /// building new ones.
        /// </summary>
        List<GameObject> _properties = new List<GameObject>();
        List<GameObject> _abilities = new List<GameObject>();

        private bool                                        m_isMultiply   = false;
        private bool                                        m_isCapacity   = false;
        /// <summary>
        /// Merged effects keyed by param_type_name, each holding "value", "display_status" and
        /// "param_type_name"; filled from runes, then extended with the expander's specials.
        /// </summary>
        private Dictionary<string, JsonDictionary>          m_runeEffects  = new Dictionary<string, JsonDictionary>();

        //====================================================
        //##　builtin
        //====================================================
        void Awake()
        {
          // The panel stays hidden until SetItem receives a non-null expander.
          layout.SetActive(false);
        }

        //====================================================
        //## interface
        //====================================================
        public void SetItem(JsonDictionary expander, List<JsonDictionary> runes)
        {

          //拡張機構が選択解除されていたら何もしません
          if (expander == null) 
          {
            layout.SetActive(false);
            return;
          }

          layout.SetActive(true);

          // Cleared first so effects from a previously shown expander or rune set do not add into
          // this one.
          m_runeEffects.Clear();
          SetRuneEffects(runes);

          //情報
          icon.Load(ImageHelper.GetExpanderIconPath((int)expander["icon_id"]));
          name.text = (string)expander["expander_name"];
          // Base capacity is parsed from a string; the rune "capacity" value is added only when
          // some rune supplied that param.
          m_capacity  = int.Parse((string)expander["capacity"]) + (!m_isCapacity ? 0 : (int)m_runeEffects["capacity"]["value"]);
          capacity.text  = m_capacity.ToString();
          // The extended marker also shows when runes raise capacity, even if the expander itself
          // is not extended.
          extended.SetActive((bool)expander["is_extended"] || m_isCapacity);

          //コスト
          //----------
          int minValue = (int)expander["used_cost"];
          // Both ends of the cost range start at the expander's used_cost; for example used_cost
          // 10 with runes costing 2–5 and 3–4 gives 15 and 19.
          int maxValue = (int)expander["used_cost"];

          foreach (var rune in runes)
          {
            minValue += int.Parse((string)rune["min_cost"]);
            maxValue += int.Parse((string)rune["max_cost"]);
          }

          minCost.text = minValue.ToString();

          //ルーンのコストと合計した数値で最大コストを表示
          maxCost.text = maxValue.ToString();
          // Red warns that the worst-case cost exceeds the capacity after rune bonuses; equal
          // values still show white.
          maxCost.color = (m_capacity >= maxValue) ? Color.white : Color.red;

          //設定
          SetProperties(expander);
          // SetSpecialEffect follows SetProperties because it adds the expander's specials into
          // m_runeEffects, which SetProperties reads.
          SetSpecialEffect(expander);
        }

        private void SetRuneEffects(List<JsonDictionary> runes)
        {
          foreach (JsonDictionary rune in runes)
          {
            // Each rune's "params" collection is copied into a list of dictionaries so each param
            // can be merged by its type name.
            List<JsonDictionary> paramList = new List<JsonDictionary>((rune["params"].collection.Select(a => (JsonDictionary)a as JsonDictionary)).ToList());
            foreach (JsonDictionary param in paramList)
            {
              var paramTypeName = param["param_type_name"].ToString(); 
              //すでにあったらvalueを追加する
              if (m_runeEffects.ContainsKey(paramTypeName))
              {
                JsonDictionary addRuneEffect = new JsonDictionary();
                // A repeated param type sums the stored value with the new one; the stored entry
                // is replaced by a fresh dictionary rather than edited.
                int  addValue                = int.Parse((string)m_runeEffects[paramTypeName.ToString()]["value"]) + int.Parse((string)param["value"]);
                var  display_status          = m_runeEffects[paramTypeName.ToString()]["display_status"].ToString();

                addRuneEffect.Add("value", new JsonObject(addValue));
                // The display text keeps everything before its first "+" and appends the new
                // total, so "X+3" plus a param of 2 becomes "X+5"; a text with no "+" makes
                // IndexOf return -1 and Remove throw.
                addRuneEffect.Add("display_status", new JsonObject(display_status.Remove(display_status.IndexOf("+")) + "+" + addValue.ToString()));
                addRuneEffect.Add("param_type_name", new JsonObject(paramTypeName));

                m_runeEffects.Remove(paramTypeName);
                m_runeEffects.Add(paramTypeName, addRuneEffect);
              }
              else 
              {
                m_runeEffects.Add(paramTypeName, new JsonDictionary(param));
              }
            }


          }

          // The flags are set only after every rune is merged, so they reflect the whole rune set.
          m_isMultiply = m_runeEffects.ContainsKey("multiply");
          m_isCapacity = m_runeEffects.ContainsKey("capacity");
        }

        void SetProperties(JsonDictionary expander) 
        {
          // Old rows are destroyed and the list emptied so repeated SetItem calls do not stack
          // rows.
          _properties.ForEach(Destroy);
          _properties.Clear();

          string[] typeArr1 = { "attack", "defence", "mattack", "mdefence", "accuracy", "evasion", "critical" };

          foreach (var type in typeArr1)
          {
            // A stat missing from the expander counts as 0, so a rune alone can still produce a
            // row.
            int  baseParam  = expander.ContainsKey(type) ? int.Parse(expander[type].ToString()) : 0;
            int  runeParam  = m_runeEffects.ContainsKey(type) ? (int)m_runeEffects[type]["value"] : 0;
            int  param      = CalcParam(baseParam + runeParam);

            // Stats that come out as zero get no row.
            if (param == 0) continue;

            GameObject o    = null;
            o               = Instantiate(ExpanderProperty);
            o.transform.SetParent(properties.transform, false);

            ExpanderProperty prop = o.GetComponent<ExpanderProperty>();
            prop.caption    = type;
            prop.value      = "+" + param + (m_isMultiply ? "〜" : string.Empty);
            _properties.Add(o);
          }

          {
            // Second stat group, built the same way but with the ExpanderProperty2 prefab under
            // the same parent.
            string[] typeArr2 = { "max_hp", "str", "inte", "vit", "dex", "agi", "pie", "luk" };

            foreach (var type in typeArr2)
            {
              int  baseParam  = expander.ContainsKey(type) ? int.Parse(expander[type].ToString()) : 0;
              int  runeParam  = m_runeEffects.ContainsKey(type) ? (int)m_runeEffects[type]["value"] : 0;
              int  param      = CalcParam(baseParam + runeParam);


              if (param == 0) continue;

              GameObject o    = null;
              o               = Instantiate(ExpanderProperty2);
              o.transform.SetParent(properties.transform, false);

              ExpanderProperty prop = o.GetComponent<ExpanderProperty>();
              prop.caption    = type;
              prop.value      = "+" + param + (m_isMultiply ? "〜" : string.Empty);
              _properties.Add(o);
            }
          }

        }

        // 計算
        int CalcParam(int value) 
        {
          // Without a multiply effect, or at zero, the value is returned unchanged; otherwise each
          // multiply step takes the ceiling of value × 1.2, so 10 with multiply 2 becomes 12 and
          // then 15.
          if (value == 0 || !m_isMultiply) return value;
          // 1.2倍を multiply の値の回数掛けて、小数点以下切り上げ
          for (int i = 0; i < (int)m_runeEffects["multiply"]["value"]; i++) 
          {
            value = (int)Math.Ceiling(value * 120d / 100d);
          }
          return value;
        }

        void SetSpecialEffect(JsonDictionary expander)
        {
          _abilities.ForEach(Destroy);
          _abilities.Clear();

          // The area stays hidden unless at least one listed effect produces a row below.
          abilityArea.SetActive(false);

          JsonCollection specials = (JsonCollection)expander["specials"];
          {
            // Specials merge into m_runeEffects with the same summing and display rule as in
            // SetRuneEffects, but matching entries are edited in place.
            foreach (JsonDictionary item in specials)
            {
              if (m_runeEffects.ContainsKey(item["param_type_name"].ToString()))
              {
                int    addValue         = int.Parse((string)m_runeEffects[item["param_type_name"].ToString()]["value"]) + int.Parse((string)item["value"]);
                var    display_status   = m_runeEffects[item["param_type_name"].ToString()]["display_status"].ToString();

                m_runeEffects[item["param_type_name"].ToString()]["value"]          = new JsonObject(addValue);
                m_runeEffects[item["param_type_name"].ToString()]["display_status"]  = new JsonObject(display_status.Remove(display_status.IndexOf("+")) + "+" + addValue.ToString());
                continue;
              }
              // A special with no rune counterpart is stored as the special's own dictionary
              // object.
              m_runeEffects.Add(item["param_type_name"].ToString(), item);
            }
          }

          // Only these keys become ability rows, in this order; other merged keys, such as stat
          // params or multiply, are not shown here.
          string[] EffectArr = { 
            "capacity"        ,
            "poison"          ,
            "charm"           ,
            "curse"           ,
            "faint"           ,
            "stun"            ,
            "down_attack"     ,
            "down_defence"    ,
            "down_mattack"    ,
            "down_mdefence"   ,
            "first_attack"    ,
            "surprise"        ,
            "surehit"         ,
            "focus"           ,
            "avoid"           ,
            "anti_air"        ,
            "warcry"          ,
            "anti_encourge"   ,
            "increase_fire"   ,
            "increase_water"  ,
            "increase_ground" ,
            "increase_wind"   ,
            "increase_light"  ,
            "increase_dark"   ,
            "reduce_fire"     ,
            "reduce_water"    ,
            "reduce_ground"   ,
            "reduce_wind"     ,
            "reduce_light"    ,
            "reduce_dark"     ,
          };

          foreach (var effectName in EffectArr)
          {
            if(m_runeEffects.ContainsKey(effectName))
            {
              GameObject o = null;
              o = Instantiate(ExpanderAbility);
              o.transform.SetParent(abilities.transform, false);

              EquipmentAbility ability = o.GetComponent<EquipmentAbility>();
              ability.SetItem(m_runeEffects[effectName], "text");
              _abilities.Add(o);
              // Set inside the loop, so one matching effect is enough to show the area.
              abilityArea.SetActive(true);
            }
          }
        }
    }
}
