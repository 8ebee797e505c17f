/*
 * Fades out the unit at the given index, passing 0.3 to FadeOut, and finishes on its first update
 * without waiting for the fade. It is built in code, so it keeps the base defaults.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.InnerCommands
{
    /// <summary>
    /// キャラクターを消すスクリプト
    /// </summary>
    public class CommandErase : Core.Command
    {
        private readonly int m_charaIndex;

        private BattleUnit m_unit;

        public CommandErase(int charaIndex)
        {
            m_charaIndex = charaIndex;
        }

        protected override void OnDispose()
        {
            m_unit = null;
        }

        protected override void OnInitialize()
        {
            m_unit = engine.unitManager.Get(m_charaIndex);
            m_unit.FadeOut(0.3F);
            Finish();
        }
    }
}
