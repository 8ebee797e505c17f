/*
 * Sets the boss power slider either from a raw vitality dictionary or from a plain value, with the
 * Slider component fetched once and cached.
 */
using System.Collections;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.LargeBoss
{
    [RequireComponent(typeof(Slider))]
    public class LargeBossPowerGauge : MonoBehaviour
    {
        private Slider m_slider;

        public Slider slider
        {
            get { return m_slider != null ? m_slider : m_slider = GetComponent<Slider>(); }
        }

        public void SetValue(Hashtable hash)
        {
            if (hash.ContainsKey("raw"))
            {
                var raw = hash["raw"] as JsonDictionary;
                if (raw.ContainsKey("max_vitality"))
                {
                    // The maximum is updated before the value because the Slider clamps value into
                    // its current range.
                    slider.maxValue = (float)raw["max_vitality"];
                }
                slider.value = (float)raw["vitality"];
            }
            else
            {
                slider.value = float.Parse(hash["value"].ToString());
            }
        }
    }
}
