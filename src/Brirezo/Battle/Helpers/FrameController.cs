/*
 * Adds up elapsed time and reports when one frame interval of 1/fps has passed, keeping the
 * remainder for the next call.
 */
using UnityEngine;


namespace Brirezo.Battle.Helpers
{
    public class FrameController
    {
        public float fps { get; private set; }

        private float m_count = 0;
        /// <summary>
        /// The constructor always replaces this with 1/fps.
        /// </summary>
        private float m_maxTime = 0.06666667f;

        public FrameController(float fps)
        {
            this.fps = fps;
            m_maxTime = 1f / fps;
        }

        public bool AdvanceFrame(float time)
        {
            m_count += time;
            if (m_count < m_maxTime) return false;
            // Subtracting keeps the remainder; at fps 15 a call with 0.1 s returns true and leaves
            // about 0.033 s. One call reports at most one frame, even if the time covers several.
            m_count -= m_maxTime;
            return true;
        }

        public int GetFrame()
        {
            // Rounds the leftover seconds up, so any remainder between 0 and 1 gives 1.
            return Mathf.CeilToInt(m_count);
        }
    }
}
