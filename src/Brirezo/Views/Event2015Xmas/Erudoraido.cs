/*
 * Shows an item count and enables a five button and a fifty button by whether the count covers
 * each amount.
 */
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Event2015Xmas
{
    public class Erudoraido : MonoBehaviour
    {
        public Button fiveButton;
        public Button fiftyButton;
        public Text haveCount;

        [SerializeField]
        private int m_maxItemCount = 9999;

        public void SetErudoraidoButton(int itemCount)
        {
            haveCount.text = itemCount.ToString();
            // Above m_maxItemCount, 9999 unless changed in the Inspector, the count shows the
            // fixed text "+9999".
            if (itemCount > m_maxItemCount)
            {
                haveCount.text = "+9999";
            }

            // Below 5 both buttons are off. From 5 to 49 only the five button is on, and from 50
            // up both are. For example, 30 enables only the five button. The ImageSelector key and
            // interactable flag always change together.
            if (itemCount < 5)
            {
                fiveButton.GetComponent<ImageSelector>().selectedKey = "off";
                fiftyButton.GetComponent<ImageSelector>().selectedKey = "off";
                fiveButton.interactable = false;
                fiftyButton.interactable = false;
            }
            else if (itemCount >= 5 && itemCount < 50)
            {
                fiveButton.GetComponent<ImageSelector>().selectedKey = "on";
                fiftyButton.GetComponent<ImageSelector>().selectedKey = "off";
                fiveButton.interactable = true;
                fiftyButton.interactable = false;
            }
            else
            {
                fiveButton.GetComponent<ImageSelector>().selectedKey = "on";
                fiftyButton.GetComponent<ImageSelector>().selectedKey = "on";
                fiftyButton.interactable = true;
                fiveButton.interactable = true;
            }
        }
    }
}
