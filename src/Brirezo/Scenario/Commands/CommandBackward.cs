/*
 * Moves a unit from its current grid position back to its default one over the command's frames.
 * OnInitialize captures the start point. OnUpdate interpolates by ratio and keeps the fairy
 * attached to the moving unit. OnFinish resets the unit to its exact position.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.Commands
{
    public class CommandBackward : Core.Command
    {
        private readonly int m_charaIndex;

        private BattleUnit m_unit;

        private float m_x;

        private float m_z;

        private Vector3 m_fromPoint;

        public CommandBackward(JsonDictionary raw) : base(raw)
        {
            m_charaIndex = (int)raw["chara"];

            if (raw.ContainsKey("to"))
            {
                m_x = (float)raw["to"]["x"];
                m_z = (float)raw["to"]["z"];
            }
        }

        protected override void OnDispose()
        {
            m_unit = null;
        }

        protected override void OnInitialize()
        {
            m_unit = engine.unitManager.Get(m_charaIndex);
            m_fromPoint = m_unit.gridPosition;

            if (m_unit.side == "left")
            {
                m_x *= -1F;
                m_z *= -1F;
            }
        }

        protected override void OnUpdate()
        {
            // Vector3.Lerp clamps ratio to the range 0 to 1, so an overrun frame count leaves the
            // unit at its default point.
            var point = Vector3.Lerp(m_fromPoint, m_unit.defaultGridPosition, ratio);
            m_unit.Move(point);

            // Units with card id -1 carry the fairy along with them on every step.
            if (m_unit.cardId == -1 && engine.fairy != null)
            {
                engine.fairy.SetFairy(m_unit);
            }
        }

        protected override void OnFinish()
        {
            m_unit.ResetPosition();
        }
    }
}
