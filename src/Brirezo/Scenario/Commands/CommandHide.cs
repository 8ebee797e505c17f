/*
 * Hides the unit whose index is in to and finishes on its first update, so it never holds up a
 * chain or set.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// キャラクターを非表示にするスクリプト
    /// </summary>
    public class CommandHide : Core.Command
    {
        private int m_to = -1;

        public CommandHide(JsonDictionary raw) : base(raw)
        {
            m_to = (int)raw["to"];
        }

        protected override void OnInitialize()
        {
            var unit = engine.unitManager.Get(m_to);
            unit.visible = false;
            Finish();
        }
    }
}
