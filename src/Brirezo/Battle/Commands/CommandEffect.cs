/*
 * Command that plays either a visual effect or, for effect_type "damage", a number effect built at
 * construction. A value of zero or less rewrites type and name to "miss" in the effect JSON.
 * Visual effects finish when they end (unless the break type is manual) or when the frame count
 * completes, optionally following a unit's feet. Number effects trigger at once and are updated
 * here until they finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandEffect : Core.Command {
        private readonly Or.Serialization.JsonDictionary m_raw;
        private readonly string m_soundName;
        private readonly bool m_follow;
        private readonly bool m_reduce;
        private Effect m_effect;
        private NumberEffect m_numberEffect;
        private BattleUnit m_unit;

        public CommandEffect(Or.Serialization.JsonDictionary raw) : base(raw) {
            if (raw.ContainsKey("sound_name")) {
                m_soundName = (string)raw["sound_name"];
            }
            // When both keys are present, sound overrides sound_name.
            if (raw.ContainsKey("sound")) {
                m_soundName = (string)raw["sound"];
            }
            var effectJson = new Or.Serialization.JsonDictionary(raw);
            // Example: value 0 turns a "damage" entry into effect_type "miss", so no number effect
            // is built and a miss effect plays instead.
            if (effectJson.ContainsKey("value") && (int)effectJson["value"] <= 0) {
                effectJson.Remove("effect_type");
                effectJson.Remove("effect_name");
                effectJson.AddObject("effect_type", "miss");
                effectJson.AddObject("effect_name", "miss");
            }
            if (effectJson.ContainsKey("follow")) {
                m_follow = (bool)raw["follow"];
                // When the "to" cast yields null the value is parsed as a unit index to follow;
                // otherwise to stays -1 and no unit is followed.
                if (raw.ContainsKey("to")) {
                    var to = -1;
                    var toJson = (Or.Serialization.JsonDictionary)raw["to"];
                    if (toJson == null) {
                        int.TryParse(raw["to"].ToString(), out to);
                    }
                    if (to != -1) {
                        m_unit = engine.unitManager.Get(to);
                    }
                }
            }
            // A reduce key with a non-null value dims the number effect right after it starts.
            m_reduce = effectJson.ContainsKey("reduce") && effectJson["reduce"] != null;
            m_raw = effectJson;
            if (m_raw.ContainsKey("effect_type") && (string)m_raw["effect_type"] == "damage") {
                m_numberEffect = EffectFactory.CreateDamageEffect(engine, m_raw);
            }
        }

        protected override void OnDispose() {
            if (m_numberEffect != null) {
                m_numberEffect.Dispose();
                m_numberEffect = null;
            }
            m_effect = null;
            m_unit = null;
        }

        protected override void OnInitialize() {
            if (string.IsNullOrEmpty(m_soundName) == false) {
                engine.resources.LoadAndPlaySound(m_soundName);
            }
            // Non-damage effects are created only here, at initialization.
            if (m_raw.ContainsKey("effect_type") && (string)m_raw["effect_type"] != "damage") {
                m_effect = EffectFactory.CreateEffect(engine, m_raw);
            }
            if (m_effect != null) {
                m_effect.SetPosition(GetPosition(m_raw));
                m_effect.PlayOnce(null);
            } else if (m_numberEffect != null) {
                // Triggering before Play lets a chain start its next command in the same update.
                Trigger();
                m_numberEffect.Play();
                if (m_reduce) {
                    m_numberEffect.DownBrightness();
                }
            } else {
                // With neither effect, Debug.Break pauses the editor and the command finishes
                // immediately.
                Debug.Break();
                Finish();
            }
        }

        protected override void OnUpdate() {
            if (m_effect != null) {
                // With manual break type the visual effect's end is ignored here, and only
                // OnCompleteFrame finishes the command.
                if (m_breakType != BREAKTYPE_MANUAL && m_effect.isFinish) {
                    Finish();
                } else {
                    if (m_follow && m_unit != null) {
                        m_effect.SetPosition(m_unit.footPosition);
                    }
                }
            } else {
                m_numberEffect.Update();
                if (m_numberEffect.isFinish) {
                    Finish();
                }
            }
        }

        /// <summary>
        /// Always triggers; a visual effect still running is cut short and the command finishes,
        /// while a number effect keeps running until OnUpdate sees it end.
        /// </summary>
        protected override void OnCompleteFrame() {
            Trigger();
            if (m_effect != null) {
                if (m_effect.isFinish == false) {
                    m_effect.Finish();
                }
                Finish();
            }
        }

        private Vector2 GetPosition(Or.Serialization.JsonDictionary raw) {
            var type = (string)raw["effect_type"];
            if (type == "screen") {
                // 画面全体
                return Vector2.zero;
            } else if (type == "playerSkill") {
                // プレイヤースキル
                return new Vector2(-53f, 0f);
            } else if (type == "unitSkill") {
                // ボスの固定位置
                return new Vector2(-53f, 0f);
            }
            // For "damage" the unit at "to" is used; other types use "to" if given and "chara"
            // otherwise. A "to" dictionary instead gives its grid position with y 0.
            var to = -1;
            if (raw.ContainsKey("to")) {
                var toJson = (Or.Serialization.JsonDictionary)raw["to"];
                if (toJson == null) {
                    int.TryParse(raw["to"].ToString(), out to);
                } else {
                    return BattleGridLayout.GridToPosition((float)toJson["x"], 0f, (float)toJson["z"]);
                }
            }
            var actor = to == -1 ? (int)raw["chara"] : to;
            var target = type == "damage" ? to : actor;
            var unit = engine.unitManager.Get(target);
            return unit.footPosition;
        }
    }
}
