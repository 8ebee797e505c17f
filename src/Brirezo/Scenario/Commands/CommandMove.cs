/*
 * Moves a unit by a relative offset over the command's frames, with optional cubic easing.
 * OnInitialize fixes the start and end points and mirrors the offset for left-side units. Both
 * OnUpdate and OnFinish call Move, which subclasses may override.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;
using Cubic = TweenLWF.Tween.Easing.Cubic;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// キャラクターを移動させるスクリプト
    /// </summary>
    public class CommandMove : Core.Command
    {
        private readonly int m_charaIndex;

        private BattleUnit m_unit;

        private float m_x;

        private float m_z;

        private Vector3 m_toPoint;

        private Vector3 m_fromPoint;

        private string m_ease = string.Empty;

        public CommandMove(JsonDictionary raw) : base(raw)
        {
            m_charaIndex = (int)raw["chara"];

            if (raw.ContainsKey("to"))
            {
                m_x = (float)raw["to"]["x"];
                m_z = (float)raw["to"]["z"];
            }

            if (raw.ContainsKey("ease"))
            {
                m_ease = (string)raw["ease"];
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

            // Left-side units face the other way, so an offset of z 3 from z 2 ends at z -1.
            if (m_unit.side == "left")
            {
                m_x *= -1F;
                m_z *= -1F;
            }

            m_toPoint = new Vector3(m_fromPoint.x + m_x, 0, m_fromPoint.z + m_z);
        }

        protected override void OnUpdate()
        {
            Move(m_unit);
        }

        protected override void OnFinish()
        {
            Move(m_unit);
        }
         
        protected virtual void Move(BattleUnit unit)
        { Debug.Log("commandMove:Move");
            // Unknown or empty ease values fall back to a linear ratio.
            var r = (m_ease == "in") ? Cubic.In(ratio)
                : (m_ease == "out") ? Cubic.Out(ratio)
                : (m_ease == "in-out") ? Cubic.InOut(ratio)
                : ratio;

            var point = unit.gridPosition;

            // Only axes with a nonzero offset are interpolated. The other axis keeps the unit's
            // current value, so this move does not undo changes made elsewhere on that axis.
            if (m_x < -Mathf.Epsilon || Mathf.Epsilon < m_x)
            {
                // Mathf.Lerp clamps r to the range 0 to 1, so overshooting frames end at the
                // target.
                point.x = Mathf.Lerp(m_fromPoint.x, m_toPoint.x, r);
            }

            if (m_z < -Mathf.Epsilon || Mathf.Epsilon < m_z)
            {
                point.z = Mathf.Lerp(m_fromPoint.z, m_toPoint.z, r);
            }

            
            unit.Move(point);
        }
    }
}
