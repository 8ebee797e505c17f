/*
 * Shows one stat value and, after PlayUpValue, alternates it in a loop with its increase and an
 * arrow animation.
 */
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.BattleResult
{
    public class UnitParam : MonoBehaviour
    {
        [SerializeField] NumericText m_value;
        [SerializeField] GameObject m_upValues;
        [SerializeField] NumericText m_upValue;
        [SerializeField] UILWFObject m_arrow;

        public void Initialize(long value, long upValue = 0L)
        {
            Initialize( (int)value, (int)upValue );
        }

        public void Initialize(int value, int upValue = 0)
        {
            m_upValues.SetActive(false);
            m_value.number = value;
            m_upValue.number = upValue;
        }

        public void PlayUpValue()
        {
            // A zero increase leaves only the base value visible.
            if (m_upValue.number == 0)
            {
                return;
            }
            m_upValues.SetActive(true);
            m_arrow.Play();
            // Tweens 0 to 2 over 4 seconds and repeats; OnUpdate shows the increase while the
            // value is under 1 and the base value from 1 on, so each shows for about 2 seconds.
            iTween.ValueTo(gameObject, iTween.Hash( "from", 0, "to", 2, "time", 4, "looptype", iTween.LoopType.loop, "onupdate", "OnUpdate" ));
        }

        void OnUpdate(float value)
        {
            m_upValues.SetActive(value < 1f);
            m_value.gameObject.SetActive(value >= 1f);
        }

    }
}
