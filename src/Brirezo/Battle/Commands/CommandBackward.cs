/*
 * Command that moves a unit from the grid position it has at initialization back to its default
 * grid position, interpolating by the command's progress ratio on each update and snapping with
 * ResetPosition on finish.
 */
using UnityEngine;
using System;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandBackward : Core.Command {
        private readonly int m_charaIndex;
        private BattleUnit m_unit;
        private float m_x;
        private float m_z;
        private Vector3 m_fromPoint;

        public CommandBackward(Or.Serialization.JsonDictionary raw) : base(raw) {
            m_charaIndex = (int)raw["chara"];
            if (raw.ContainsKey("to")) {
                m_x = (float)raw["to"]["x"];
                m_z = (float)raw["to"]["z"];
            }
        }

        protected override void OnDispose() {
            m_unit = null;
        }

        protected override void OnInitialize() {
            m_unit = engine.unitManager.Get(m_charaIndex);
            // Captured once at initialization, so the lerp start stays fixed while the unit moves.
            m_fromPoint = m_unit.gridPosition;
            if (m_unit.side == "left") {
                m_x *= -1f;
                m_z *= -1f;
            }
        }

        protected override void OnUpdate() {
            var current = Vector3.Lerp(m_fromPoint, m_unit.defaultGridPosition, ratio);
            m_unit.Move(current);
            // Units whose card id is -1 also pass themselves to engine.fairy.SetFairy on every
            // update when the engine has a fairy.
            if (m_unit.cardId == -1 && engine.fairy != null) {
                engine.fairy.SetFairy(m_unit);
            }
        }

        protected override void OnFinish() {
            m_unit.ResetPosition();
        }
    }
}
