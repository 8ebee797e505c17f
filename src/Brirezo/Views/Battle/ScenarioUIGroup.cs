/*
 * Holds the battle status UI: one DeckPanel for player units, one for enemy units and an optional
 * large boss indicator. The whole group fades through the required CanvasGroupFader. Show and
 * ShowImmediate first pick the enemy panel or the boss indicator, then fade the group in; Hide
 * only fades it out.
 */
using UnityEngine;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Components.Battle;

namespace Brirezo.Views.Battle
{
    [RequireComponent(typeof(CanvasGroupFader))]
    public class ScenarioUIGroup : MonoBehaviour
    {
        private CanvasGroupFader m_fader;

        public DeckPanel playerUnitsStatusPanel;
        public DeckPanel enemyUnitsStatusPanel;
        public LargeBossStatusIndicator largeBossStatusIndicator;

        /// <summary>
        /// Fetched on first use and cached, which works because RequireComponent guarantees the
        /// fader is present.
        /// </summary>
        private CanvasGroupFader fader
        {
            get
            {
                return m_fader != null ? m_fader : m_fader = GetComponent<CanvasGroupFader>();
            }
        }

        public void Reset()
        {
            playerUnitsStatusPanel.Reset();
            enemyUnitsStatusPanel.Reset();
            // The boss indicator is optional, so it is reset only when it is assigned.
            if(largeBossStatusIndicator != null)
            {
                largeBossStatusIndicator.Reset();
            }
        }

        /// <summary>
        /// "right" units go to the player panel, and any other side value goes to the enemy panel.
        /// </summary>
        public void SetStatusPanel(Unit unit)
        {
            if (unit.side == "right")
            {
                playerUnitsStatusPanel.Add(unit);
            }
            else
            {
                enemyUnitsStatusPanel.Add(unit);
            }
        }

        /// <summary>
        /// Needs largeBossStatusIndicator to be assigned, because unlike Reset and
        /// ToggleEnemyStatusPanel there is no null check here.
        /// </summary>
        public void SetBossStatusPanel(Unit unit, JsonCollection slots)
        {
            largeBossStatusIndicator.Add(unit, slots);
        }

        public void Show(bool isBoss = false)
        {
            ToggleEnemyStatusPanel(isBoss);
            fader.Show(0.5f);
        }

        public void ShowImmediate(bool isBoss = false)
        {
            ToggleEnemyStatusPanel(isBoss);
            fader.ShowImmediate();
        }

        public void Hide()
        {
            fader.Hide(0.5f);
        }

        public void HideImmediate()
        {
            fader.HideImmediate();
        }

        /// <summary>
        /// Exactly one of the two is shown: the boss indicator when isBoss is true, otherwise the
        /// enemy panel.
        /// </summary>
        private void ToggleEnemyStatusPanel(bool isBoss)
        {
            enemyUnitsStatusPanel.visible = !isBoss;
            if(largeBossStatusIndicator != null)
            {
                largeBossStatusIndicator.visible = isBoss;
            }
        }
    }
}
