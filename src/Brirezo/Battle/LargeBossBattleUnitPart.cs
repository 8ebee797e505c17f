/*
 * A boss part that keeps its own life but redirects motion, colour and shake to the leader of the
 * left side. The leader is fetched anew through the unit manager on each call, so the whole boss
 * animates as one body.
 */
using System;
using Brirezo.Services;
using Brirezo.Models;
using UnityEngine;
using Or.DI;
using SpritePack = Brirezo.SpriteCache.SpritePack;

namespace Brirezo.Battle
{
    public class LargeBossBattleUnitPart : BattleUnit
    {
        private LargeBossUnitManager m_manager;

        public void Initialize(LargeBossUnitManager manager, Unit model)
        {
            base.Initialize(model);
            m_manager = manager;
        }

        #region override

        public override void PlayMotion(string motionName, int offset = 0)
        {
            BattleUnit leader = m_manager.GetLeader("left");
            leader.PlayMotion(motionName, offset);
        }

        public override void ChangeColor(string color = "white")
        {
            BattleUnit leader = m_manager.GetLeader("left");
            leader.ChangeColor(color);
        }

        public override void Shake(float time, Action<BattleUnit> callback = null)
        {
            var leader = m_manager.GetLeader("left");
            leader.Shake(time, callback);
        }

        public override void CalcLife(long value)
        {
            // Damage lands twice: the part loses the value and so does the leader, e.g. 300 damage
            // to a part lowers both by 300.
            base.CalcLife(value);
            var leader = m_manager.GetLeader("left");
            leader.CalcLife(value);
        }

        #endregion
    }
}
