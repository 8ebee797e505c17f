/*
 * Holds a deck tab button; setting index shows the one-based number through the number image
 * state, and setting selected switches the base image state between on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Components
{
    public class DeckFlag : MonoBehaviour
    {
        public Button     buttonUI;
        public StateImage baseImageUI;
        public StateImage numberImageUI;

        int  m_index;
        bool m_selected;

        public int index
        {
            get { return m_index; }
            set { m_index = value; numberImageUI.state = (value + 1).ToString(); }
        }

        public bool selected
        {
            get { return m_selected; }
            set { m_selected = value; baseImageUI.state = value ? "on" : "off"; }
        }
    }
}
