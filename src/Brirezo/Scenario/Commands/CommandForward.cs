/*
 * Moves a unit toward a target over the command's frames, optionally entering from off screen. The
 * target is either an absolute grid point from to.x and to.z or, when to.chara is given, a spot
 * beside that unit's default position. Both endpoints are fixed in OnInitialize. OnUpdate
 * interpolates by ratio, and OnFinish places the unit exactly on the target.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// キャラクターを前進するスクリプト
    /// </summary>
    public class CommandForward : Core.Command
    {
        private readonly int m_charaIndex;
        private readonly int m_toCharaIndex = -1;
        private readonly bool m_offscreen;

        private BattleUnit m_unit;

        private float m_x;

        private float m_z;

        private Vector3 m_fromPoint;

        private Vector3 m_toPoint;

        public CommandForward(JsonDictionary raw) : base(raw)
        {
            m_charaIndex = (int)raw["chara"];

            if (raw.ContainsKey("to"))
            {
                m_x = (float)raw["to"]["x"];
                m_z = (float)raw["to"]["z"];
            }
            // A to.chara entry overrides the x and z read just above.
            if (raw.ContainsKey("to") && ((JsonDictionary)raw["to"]).ContainsKey("chara"))
            {
                m_toCharaIndex = (int)raw["to"]["chara"];
            }

            m_offscreen = raw.ContainsKey("offscreen") ? (bool)raw["offscreen"] : false;
        }

        protected override void OnDispose()
        {
            m_unit = null;
        }

        protected override void OnInitialize()
        {
            m_unit = engine.unitManager.Get(m_charaIndex);
            m_fromPoint = !m_offscreen ? m_unit.gridPosition : GetOffScreenPoint(m_unit);

            if (m_toCharaIndex > -1)
            {
                BattleUnit unit = engine.unitManager.Get(m_toCharaIndex);
                // For a target on the left, the point is 4 grid units below its default z; on the
                // right it stays at the default z. For example, a default z of 6 gives 2 on the
                // left or 6 on the right.
                m_toPoint = new Vector3(unit.defaultGridPosition.x, 0, (unit.defaultGridPosition.z - 2) - ((unit.side == "left") ? 2 : -2));
            }
            else
            {
                // Unlike backward and move, these coordinates are not mirrored for left-side
                // units.
                m_toPoint = new Vector3(m_x, 0, m_z);
            }
        }

        protected override void OnUpdate()
        {
            var point = Vector3.Lerp(m_fromPoint, m_toPoint, ratio);
            m_unit.Move(point);

            if (m_unit.cardId == -1 && engine.fairy != null)
            {
                engine.fairy.SetFairy(m_unit);
            }

            // A unit entering from off screen is made visible on each frame it moves, unless it is
            // dead.
            if (m_offscreen && !m_unit.isDeath)
            {
                m_unit.visible = true;
            }
        }

        protected override void OnFinish()
        {
            m_unit.Move(m_toPoint);
        }

        /// <summary>
        /// 画面外のポイントを取得
        /// </summary>
        /// <param name="unit">画面外からでてくるキャラ</param>
        /// <returns></returns>
        private Vector3 GetOffScreenPoint(BattleUnit unit)
        {
            var point = new Vector3(unit.defaultGridPosition.x, unit.defaultGridPosition.y, unit.defaultGridPosition.z);
            // Right-side units start 8 grid units below their default z, and left-side units start
            // 8 above. For example, z 3 becomes -5 on the right or 11 on the left.
            point.z -= (unit.side == "right") ? 8 : -8;
            return point;
        }
    }
}
