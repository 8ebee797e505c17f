/*
 * Command that applies a list of buff names to one unit's model and plays an optional sound. When
 * an effect name is present it plays a unit effect at the unit's grid cell and finishes when that
 * effect ends; otherwise it finishes immediately.
 */
using UnityEngine;
using System;
using System.Linq;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandBuff : Core.Command {
        private readonly Or.Serialization.JsonDictionary m_raw;
        private readonly int m_charaIndex;
        private readonly string[] m_buffs;
        private readonly string m_soundName;
        private Effect m_effect;
        private BattleUnit m_unit;

        public CommandBuff(Or.Serialization.JsonDictionary raw) : base(raw) {
            m_raw = raw;
            // Adds effect_type "unit" to the raw dictionary passed in, which is the dictionary
            // later handed to EffectFactory.
            m_raw.AddObject("effect_type", "unit");
            m_charaIndex = (int)raw["chara"];
            // Each buffs entry is converted with ToString, so numeric entries become their text
            // form.
            m_buffs = ((Or.Serialization.JsonCollection)raw["buffs"]).ConvertAll<string>(i => i.ToString()).ToArray();
            if (raw.ContainsKey("sound_name")) {
                m_soundName = (string)raw["sound_name"];
            }
        }

        protected override void OnDispose() {
            m_unit = null;
            m_effect = null;
        }

        protected override void OnInitialize() {
            m_unit = engine.unitManager.Get(m_charaIndex);
            m_unit.model.SetBuffs(m_buffs);
            engine.resources.LoadAndPlaySound(m_soundName);
            if (m_raw.ContainsKey("effect_name")) {
                m_effect = EffectFactory.CreateEffect(engine, m_raw);
                // Y is passed as 0, so only the unit's grid x and z place the effect.
                m_effect.SetPosition(BattleGridLayout.GridToPosition(m_unit.gridPosition.x, 0f, m_unit.gridPosition.z));
                m_effect.PlayOnce(() => {
                    Finish();
                });
            } else {
                Finish();
            }
        }
    }
}
