/*
 * Shakes the battle canvas with iTween, sized from value and timed from the frame count.
 */
using Brirezo.Scenario.Core;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// 画面を揺らすスクリプト
    /// </summary>
    public class CommandShake : Core.Command
    {
        private readonly float m_rangeX;

        private readonly float m_rangeY;

        public CommandShake(JsonDictionary raw) : base(raw)
        {
            // Both axes use value times 4, so a value of 2 shakes 8 units each way.
            m_rangeX = ((int)raw["value"]) * 4;
            m_rangeY = ((int)raw["value"]) * 4;
        }

        protected override void OnInitialize()
        {
            Reset();

            // Frames are counted at 30 per second, so a frame count of 15 lasts 0.5 seconds.
            iTween.ShakePosition(engine.battleCanvas.gameObject, new Vector3(m_rangeX, m_rangeY, 0), m_frameMax / 30F);
        }

        private void Reset()
        {
            // Stopping any running tween and zeroing the position keeps back-to-back shakes from
            // drifting the canvas.
            iTween.Stop(engine.battleCanvas.gameObject);
            engine.battleCanvas.transform.position = Vector2.zero;
        }
    }
}
