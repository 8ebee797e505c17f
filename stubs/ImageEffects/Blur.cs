// Stands in for the standard assets' Blur image effect: a camera component holding its settings; headless, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        /// <summary>Blur passes.</summary>
        public int iterations = 3;
        /// <summary>Sample offset per pass.</summary>
        public float blurSpread = 0.6f;
    }
}
