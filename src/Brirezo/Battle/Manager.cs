/*
 * Gives subclasses a BattleEngine found in the scene on first access and cached.
 */
using UnityEngine;
using Brirezo.Core;

namespace Brirezo.Battle
{
    public class Manager
    {
        private BattleEngine m_engine = null;
        public BattleEngine engine
        {
            get
            {
                return (m_engine != null) ? m_engine : (m_engine = GameObject.FindObjectOfType<BattleEngine>());
            }
        }
    }
}
