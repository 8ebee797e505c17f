/*
 * Shows one stat as a current value and a next value, writing both integers as plain text into two
 * serialized Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Transmigration
{
    public class UnitParam : MonoBehaviour
    {
        [SerializeField]
        Text m_currentValueText = null;
        [SerializeField]
        Text m_nextValueText = null;

        public void Initialize(int currentValue, int nextValue)
        {
            m_currentValueText.text = currentValue.ToString();
            m_nextValueText.text = nextValue.ToString();
        }
    }
}
