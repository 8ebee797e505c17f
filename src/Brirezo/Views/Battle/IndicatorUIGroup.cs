/*
 * Drives the battle status display. Each unit goes into a player or an enemy DeckPanel according
 * to its side, and a large-boss indicator can be filled on its own. The whole group fades in or
 * out through a CanvasGroupFader on the same object. Before each show, the enemy panel and the
 * boss indicator are made mutually exclusive, so a boss battle shows only the boss indicator and
 * any other battle shows only the enemy panel.
 */
using UnityEngine;
using Brirezo.Models;
using Brirezo.Components.Battle;


namespace Brirezo.Views.Battle
{
    /// <summary>
    /// プレイヤー&敵ユニット 体力/属性の状態を表示するUIをハンドルする
    /// </summary>
    [RequireComponent(typeof(Brirezo.Components.Battle.CanvasGroupFader))]
    public class IndicatorUIGroup : MonoBehaviour
    {
        private Brirezo.Components.Battle.CanvasGroupFader m_fader;
        
        public DeckPanel playerUnitsStatusPanel;
        public DeckPanel enemyUnitsStatusPanel;
        public LargeBossStatusIndicator largeBossStatusIndicator;

        /// <summary>
        /// Fetches the fader once and caches it. RequireComponent guarantees a CanvasGroupFader is
        /// on this object. Unity's bool test on an Object is false for a destroyed one, so a
        /// destroyed fader is fetched again.
        /// </summary>
        private CanvasGroupFader fader => m_fader ? m_fader : m_fader = GetComponent<CanvasGroupFader>();

        public void Reset()
        {
            playerUnitsStatusPanel.Reset();
            enemyUnitsStatusPanel.Reset();
            // The boss indicator field may be left unassigned, so it is reset only when present.
            if (largeBossStatusIndicator != null)
            {
                largeBossStatusIndicator.Reset();
            }
        }

        public void SetStatusPanel(Unit unit)
        {
            // Only a side of exactly "right" goes to the player panel. Any other string, including
            // null, lands in the enemy panel.
            var panel = (unit.side == "right") ? playerUnitsStatusPanel : enemyUnitsStatusPanel;
            panel.Add(unit);
        }

        /// <summary>
        /// 大ボスUI設定
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="slots"></param>
        public void SetBossStatusPanel(Unit unit, Or.Serialization.JsonCollection slots)
        {
            largeBossStatusIndicator.Add(unit, slots);
        }
        
        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="isBoss">ボス戦かどうか</param>
        public void Show(bool isBoss = false)
        {
            // The panels are toggled before the fade starts, so the right enemy-side display is
            // already chosen when the group appears.
            ToggleEnemyStatusPanel(isBoss);
            fader.Show(0.5f);
        }
        /// <summary>
        /// 即座に表示
        /// </summary>
        /// <param name="isBoss">ボス戦かどうか</param>
        public void ShowImmediate(bool isBoss = false)
        {
            ToggleEnemyStatusPanel(isBoss);
            fader.ShowImmediate();
        }
        
        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            fader.Hide(0.5f);
        }
        /// <summary>
        /// 非表示
        /// </summary>
        public void HideImmediate()
        {
            fader.HideImmediate();
        }

        /// <summary>
        /// ボス戦と通常とで敵側パネルの表示を切り替え
        /// </summary>
        /// <param name="isBoss"></param>
        void ToggleEnemyStatusPanel(bool isBoss)
        {
            // For example, isBoss true hides the enemy panel and shows the boss indicator, while
            // false does the reverse.
            enemyUnitsStatusPanel.visible = !isBoss;
            if (largeBossStatusIndicator != null)
            {
                largeBossStatusIndicator.visible = isBoss;
            }
        }
    }
}
