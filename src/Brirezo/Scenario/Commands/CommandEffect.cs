/*
 * Plays one scenario effect. It is either a visual effect placed on screen, on a grid point or at
 * a unit's feet, or a damage number. The constructor normalizes the raw data into json, where a
 * non-positive value turns the effect into a miss. It also reads the sound, follow and reduce
 * options and builds the damage number up front. OnInitialize plays the sound and starts whichever
 * effect applies. OnUpdate finishes the command when the effect ends, or moves a following effect
 * with its unit. OnCompleteFrame ends manual-break effects once their frames run out.
 */
using Brirezo.Battle;
using Brirezo.Scenario.Commands;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Scenario.Commands
{
    public class CommandEffect : Core.Command
    {
        private readonly JsonDictionary m_raw;

        private readonly string m_soundName;

        private readonly bool m_follow;

        private readonly bool m_reduce;

        private Effect m_effect;

        private NumberEffect m_numberEffect;

        private BattleUnit m_unit;

        public CommandEffect(JsonDictionary raw) : base(raw)
        {
            if (raw.ContainsKey("sound_name"))
            {
                m_soundName = (string)raw["sound_name"];
            }

            // When both keys are present, sound takes precedence over sound_name.
            if (raw.ContainsKey("sound"))
            {
                m_soundName = (string)raw["sound"];
            }

            // Edits go to json, which becomes m_raw. For example, a value of 0 or -5 replaces both
            // effect_type and effect_name with miss.
            var json = new JsonDictionary(raw);
			if (json.ContainsKey("value") && (int)json["value"] <= 0){
                json.Remove("effect_type");
                json.Remove("effect_name");

                json.AddObject("effect_type", "miss");
                json.AddObject("effect_name", "miss");
            }

            if (json.ContainsKey("follow"))
            {
                // The follow flag is read from raw. The unit to follow is resolved only when to
                // holds a unit index rather than a grid point.
                m_follow = (bool)raw["follow"];

                if (raw.ContainsKey("to"))
                {
                    var index = -1;
                    var jsonDic = (JsonDictionary)raw["to"];
                    if (jsonDic == null)
                        int.TryParse(raw["to"].ToString(), out index);

                    if (index != -1)
                    {
                        m_unit = engine.unitManager.Get(index);
                    }
                }
            }

            // Reduce only needs to be present and non-null; its value is not read.
            m_reduce = json.ContainsKey("reduce") && json["reduce"] != null;

            m_raw = json;

            // Damage numbers are built in the constructor, so the engine must already exist when
            // the command is created. Other effects are built in OnInitialize.
            if (m_raw.ContainsKey("effect_type") && (string)m_raw["effect_type"] == "damage")
            {
                m_numberEffect = EffectFactory.CreateDamageEffect(engine, m_raw);
            }
        }

        protected override void OnDispose()
        {
            if (m_numberEffect != null)
            {
                m_numberEffect.Dispose();
                m_numberEffect = null;
            }

            m_effect = null;
            m_unit = null;
        }

        protected override void OnInitialize()
        {
            if (!string.IsNullOrEmpty(m_soundName))
            {
                engine.resources.LoadAndPlaySound(m_soundName);
            }

            if (m_raw.ContainsKey("effect_type") && (string)m_raw["effect_type"] != "damage")
            {
                m_effect = EffectFactory.CreateEffect(engine, m_raw);
            }

            if (m_effect != null)
            {
                m_effect.SetPosition(GetPosition(m_raw));
                m_effect.PlayOnce(null);
            }
            else if (m_numberEffect != null)
            {
                // Damage numbers trigger at once, so the next command in a chain can start while
                // the number is still playing.
                Trigger();
                m_numberEffect.Play();
                if (m_reduce)
                {
                    m_numberEffect.DownBrightness();
                }
            }
            else
            {
                // When there is no usable effect, Debug.Break pauses the editor and the command
                // finishes immediately.
                UnityEngine.Debug.Break();
                Finish();
            }
        }

        protected override void OnUpdate()
        {
            if (m_effect != null)
            {
                // For manual break type, the end is left to OnCompleteFrame even if the effect has
                // already finished.
                if (m_breakType != BREAKTYPE_MANUAL && m_effect.isFinish)
                {
                    Finish();
                }
                else if (m_follow && m_unit != null)
                {
                    m_effect.SetPosition(m_unit.footPosition);
                }
            }
            else
            {
                m_numberEffect.Update();

                if (m_numberEffect.isFinish)
                {
                    Finish();
                }
            }
        }

        protected override void OnCompleteFrame()
        {
            // Runs only for manual break type. A damage number is only triggered here; it still
            // finishes when its own animation ends in OnUpdate.
            Trigger();

            if (m_effect != null)
            {
                if (!m_effect.isFinish)
                {
                    m_effect.Finish();
                }

                Finish();
            }
        }

        private Vector2 GetPosition(JsonDictionary raw)
        {
            // Screen effects sit at the origin, and player or unit skill effects sit at a fixed
            // offset. Otherwise, a dictionary in to gives a grid point from its x and z. A numeric
            // to, or the chara key, names the unit whose feet are used.
            var type = (string)raw["effect_type"];

            if (type == "screen")
            {
                return Vector2.zero;
            }

            if (type == "playerSkill")
            {
                return new Vector2(-53, 0);
            }
            if (type == "unitSkill")
            {
                return new Vector2(-53, 0);
            }

            int index = -1;
            if (raw.ContainsKey("to"))
            {
                var jsonDic = (JsonDictionary)raw["to"];
                if(jsonDic == null)
                    int.TryParse(raw["to"].ToString(), out index);
                else
                    return Brirezo.Components.BattleGridLayout.GridToPosition((float)jsonDic["x"], 0f, (float)jsonDic["z"]);
            }

            var to = index == -1 ? (int)raw["chara"] : index;
            var charaIndex = type == "damage" ? index : to;
            var unit = engine.unitManager.Get(charaIndex);

            return unit.footPosition;
        }
    }
}
