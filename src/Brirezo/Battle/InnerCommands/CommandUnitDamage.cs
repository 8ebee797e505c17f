/*
 * Battle command that applies one hit of damage to a unit. The constructor reads the chara index,
 * the value, an optional frame count and an optional bad-state list, then asks the resources to
 * load the unit's damage motion. OnInitialize plays any special voice, adds the states and lowers
 * life by the value. It then plays the damage motion, tints the unit red and shakes it. When the
 * shake ends, the unit goes back to white and its base position, and, if it is still in the damage
 * motion, back to idle after m_frame frames.
 */
using System;
using UniRx;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Battle.Core;

namespace Brirezo.Battle.InnerCommands
{
    public class CommandUnitDamage : Command
    {
        private readonly int m_charaIndex;
        private readonly int m_value;
        private readonly string[] m_states;
        private BattleUnit m_unit;

        public CommandUnitDamage(JsonDictionary raw)
            : base(raw)
        {
            m_breakType = BREAKTYPE_MANUAL;
            // At 30 frames per second, 6 frames gives a 0.2 s shake.
            m_frameMax = 6;
            // Without a frame key the delay is 0, so idle starts as soon as the shake ends.
            m_frame = raw.ContainsKey("frame") ? (int)raw["frame"] : 0;
            m_charaIndex = (int)raw["chara"];
            m_value = (int)raw["value"];
            JsonCollection states = (JsonCollection)(raw.ContainsKey("states") ? raw["states"] : null);
            if (states != null)
            {
                m_states = states.ConvertAll(i => i.ToString()).ToArray();
            }

            // The unit is looked up here only to queue its damage resources; OnInitialize looks it
            // up again by index.
            BattleUnit unit = engine.unitManager.Get(m_charaIndex);
            engine.resources.AddLoadUri(unit.model, unit.side, new[] { "damage" });
        }

        protected override void OnDispose()
        {
            m_unit = null;
        }

        protected override void OnInitialize()
        {
            m_unit = engine.unitManager.Get(m_charaIndex);
            Models.Unit model = m_unit.model;

            SpecialVoiceHelper.LoadAndPlaySpecialVoiceDamage(engine, m_unit, model, m_value, m_states);

            if (m_states != null)
            {
                model.AddBadStates(m_states);
            }

            // Life changes by the negated value; a value of 120 passes −120.
            m_unit.CalcLife(-m_value);
            m_unit.PlayMotion("damage");
            m_unit.ChangeColor("red");
            m_unit.Shake(m_frameMax / 30f, _ =>
            {
                // The check leaves alone any motion another command started during the shake.
                if (_.currentMotion == "damage")
                {
                    // Frames are turned into milliseconds at 30 per second; m_frame 15 gives 500
                    // ms.
                    Observable.Timer(
                        TimeSpan.FromMilliseconds((int)(m_frame / 30f * 1000))
                    ).Subscribe(__ =>
                    {
                        _.PlayMotion("idle");
                    });
                }

                _.ChangeColor("white");
                _.ResetPosition();
            });
        }
    }
}
