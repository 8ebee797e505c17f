/*
 * Shows the sprite configured in the Inspector for an event ID on the target image. If no pair
 * matches, or the matching pair has no sprite, it deactivates the whole button instead.
 */
using System;
using System.Linq;
using Brirezo.Helpers;
using Brirezo.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Menu
{
    public class EventButton : MonoBehaviour
    {
        [SerializeField]
        private EventButtonPair[] m_pairs;
        public Image target;
        public Button button;

        public void Initialize(int eventId)
        {
            // When several pairs share an ID, the first one in array order wins. When none match,
            // the result is null.
            var pair = m_pairs.Where(i => i.eventId == eventId).FirstOrDefault();
            if (pair == null) {
                gameObject.SetActive(false);
                return;
            }

            if (pair.sprite == null) {
                gameObject.SetActive(false);
                return;
            }

            target.sprite = pair.sprite;
        }

        [Serializable]
        public class EventButtonPair
        {
            public int eventId;
            public Sprite sprite;
        }
    }
}
