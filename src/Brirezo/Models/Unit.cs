/*
 * A card on the battlefield with life, side, skill, images, status effect lists, a frame and a
 * visual effect, built from JSON on top of Card's own fields. Most keys are optional and have
 * fallbacks. After loading, CalcLife, Revive, Reset and the Set and Add methods change the state
 * and raise NotifyEvent so listeners can react. Escape and SimulateRevive change state without
 * raising it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Models {
    public class Unit : Card {

        public string[] animations { get; private set; }

        public string[] images { get; private set; }

        public long maxLife { get; private set; }

        public long nowLife { get; private set; }

        public string side { get; private set; }

        public long skillId { get; private set; }

        public long weaponImageId { get; private set; }

        public bool weaponCommonImaged { get; private set; }

        public bool civilian { get; private set; }

        public long attribute { get; private set; }

        public JsonCollection featrues { get; private set; }

        public bool isEscaped { get; private set; }

        /// <summary>
        /// True at zero or below; CalcLife keeps nowLife from going under 0.
        /// </summary>
        public bool isDeath { get { return nowLife <= 0; } }


        public List<string> buffs { get; private set; }
        public List<string> debuffs { get; private set; }
        public List<string> badStates { get; private set; }

        public Proportion proportion { get; private set; }
        public Vector2 center {
            get { return new Vector2(proportion.x, proportion.y); }
        }
        public Vector2 size {
            get { return new Vector2(proportion.width, proportion.height); }
        }

        public string visualEffect { get; private set; }

        public string visualEffectType { get; private set; }

        public bool isRare { get; private set; }

        public bool isHelper { get; private set; }

        public string ruleEffect { get; private set; }   // ID印効果
        
        /// <summary>
        /// Both start equal to isDeath, so a unit that is already dead at load counts as having
        /// played its death animation; SimulateRevive and Revive clear them.
        /// </summary>
        public bool playDeathAnimation;
        public bool playedDeathAnimation;

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event System.Action<Unit> NotifyEvent = _ => { };

        public Unit(JsonDictionary raw) : base(raw) {}

        protected override void Initialize(JsonDictionary raw) {
            // Card's fields are read first; the rest of this method only adds unit fields.
            base.Initialize(raw);
            animations = !raw.ContainsKey("animations") ? null
                : ((JsonCollection)raw["animations"]).ConvertAll(i => i.ToString()).ToArray();
            images = !raw.ContainsKey("images") ? null
                : ((JsonCollection)raw["images"]).ConvertAll(i => i.ToString()).ToArray();
            // Missing life values default to 1, so a unit without them is alive; present values
            // are read as int and widened to long.
            maxLife = !raw.ContainsKey("max_life") ? 1 : (int)raw["max_life"];
            nowLife = !raw.ContainsKey("now_life") ? 1 : (int)raw["now_life"];
            side = !raw.ContainsKey("side") ? String.Empty : (string)raw["side"];
            // A null skill_id counts the same as a missing one and gives 0.
            skillId = (!raw.ContainsKey("skill_id") || raw["skill_id"] == null) ? 0
                : (int)raw["skill_id"];
            weaponImageId = !raw.ContainsKey("weapon_image_id") ? 0
                : (int)raw["weapon_image_id"];
            // True only when the value is the string "1".
            weaponCommonImaged = raw.ContainsKey("weapon_common_imaged") && (string)raw["weapon_common_imaged"] == "1";
            civilian = raw.ContainsKey("civilian") && (bool)raw["civilian"];
            attribute = !raw.ContainsKey("attribute") ? 0 : (int)raw["attribute"];
            featrues = !raw.ContainsKey("features") ? null : raw["features"].collection;
            buffs = new List<string>();
            if (raw.ContainsKey("buffs")) {
                buffs.AddRange(((JsonCollection)raw["buffs"]).ConvertAll(i=>i.ToString()));
            }
            debuffs = new List<string>();
            if (raw.ContainsKey("debuffs")) {
                debuffs.AddRange(((JsonCollection)raw["debuffs"]).ConvertAll(i => i.ToString()));
            }
            badStates = new List<string>();
            if (raw.ContainsKey("states")) {
                badStates.AddRange(((JsonCollection)raw["states"]).ConvertAll(i => i.ToString()));
            }
            // Without a "proportion" key a null is passed, so Proportion keeps its default frame.
            proportion = new Proportion((!raw.ContainsKey("proportion")) ? null : (JsonDictionary)raw["proportion"]);
            visualEffect = null;
            visualEffectType = null;
            if (raw.ContainsKey("visual_effect")) {
                var visual_effect = (JsonDictionary)raw["visual_effect"];
                if (visual_effect != null) {
                    if (visual_effect.ContainsKey("effect_name"))
                        visualEffect = (string)visual_effect["effect_name"];
                    if (visual_effect.ContainsKey("blend_type"))
                        visualEffectType = (string)visual_effect["blend_type"];
                }
            }
            // Escape status is read only for a unit that is already dead at load.
            if (isDeath && raw.ContainsKey("escaped")) {
                isEscaped = (raw.ContainsKey("escaped")) ? (bool)raw["escaped"] : false;
            }
            if (raw.ContainsKey("rare")) {
                isRare = (raw.ContainsKey("rare")) ? (bool)raw["rare"] : false;
            }
            if (raw.ContainsKey("is_helper")) {
                isHelper = (raw.ContainsKey("is_helper")) ? (bool)raw["is_helper"] : false;
            }
            if (raw.ContainsKey("rule_effect")) {
                ruleEffect = (!raw.ContainsKey("rule_effect")) ? null : GetRuleEffect((string)raw["rule_effect"]);
            }
            playDeathAnimation = playedDeathAnimation = isDeath;
        }

        /// <summary>
        /// Maps "protecting" to "defense" and "escaping" to "escape"; any other value passes
        /// through unchanged.
        /// </summary>
        static string GetRuleEffect (string rule_effect) {
            switch (rule_effect) {
            case "protecting": return "defense";
            case "escaping": return "escape";
            default: return rule_effect;
            }
        }

        /// <summary>
        /// Adds a signed change and clamps the result to 0..maxLife. With maxLife 100 and nowLife
        /// 30, a change of -50 gives 0 and clears all effects, while +90 gives 100. Listeners are
        /// notified in every case.
        /// </summary>
        public void CalcLife(long value)
        {
            nowLife += value;


            if (nowLife >= maxLife){
                nowLife = maxLife;
            }else if (nowLife <= 0){
                nowLife = 0;
                ClearEffects();
            }
            NotifyEvent(this);
        }

        public void SimulateRevive()
        {
            playDeathAnimation = false;
            playedDeathAnimation = false;
        }

        public void Escape()
        {
            isEscaped = true;
        }

        /// <summary>
        /// Restores full life, then runs Revive for the flags, the effects and the event.
        /// </summary>
        public void Reset()
        {
            nowLife = maxLife;
            Revive();
        }

        /// <summary>
        /// Leaves nowLife unchanged, so reviving after CalcLife dropped it to 0 still leaves
        /// isDeath true until life is raised.
        /// </summary>
        public void Revive()
        {
            SimulateRevive();
            ClearEffects();
            NotifyEvent(this);
        }

        /// <summary>
        /// Replaces the list with a copy of the array; LINQ's ToList throws on a null array.
        /// </summary>
        public void SetBuffs(string[] buffs) {
            this.buffs = buffs.ToList();
            NotifyEvent(this);
        }

        public void SetDebuffs(string[] debuffs) {
            this.debuffs = debuffs.ToList();
            NotifyEvent(this);
        }

        public void SetBadStates(string[] badStates) {
            this.badStates = badStates.ToList();
            NotifyEvent(this);
        }

        /// <summary>
        /// Appends to the current list without removing duplicates.
        /// </summary>
        public void AddBadStates(string[] badStates) {
            this.badStates.AddRange(badStates);
            NotifyEvent(this);
        }

        /// <summary>
        /// Clears the current lists in place, so a list taken earlier through the properties is
        /// emptied too, unless a Set method has since replaced it.
        /// </summary>
        void ClearEffects () {
            buffs.Clear();
            debuffs.Clear();
            badStates.Clear();
        }
    }
}
