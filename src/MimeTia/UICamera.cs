/*
 * Wraps a serialized Camera and a Blur image effect so other code can turn a blur over the UI
 * camera on and off.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

namespace MimeTia
{
    public class UICamera : MonoBehaviour
    {
        [SerializeField]
        private Camera  m_camera;
        public  Camera  mainCamera
        {
            get { return m_camera; }
        }

        [SerializeField]
        private Blur    m_blur;

        /// <summary>
        /// ぼかし開始
        /// </summary>
        public void EnableBlur(int iterations = 3, float blurSpread = 0.6f)
        {
            // The settings are applied before the effect is enabled, so it starts with them.
            m_blur.iterations   = iterations;
            m_blur.blurSpread   = blurSpread;
            m_blur.enabled      = true;
        }

        /// <summary>
        /// ぼかし停止
        /// </summary>
        public void DisableBlur()
        {
            m_blur.enabled      = false;
        }
    }
}
