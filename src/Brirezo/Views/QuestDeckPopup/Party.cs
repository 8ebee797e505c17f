/*
 * Swaps the target image's sprite for the one configured for a deck index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using Brirezo.Models;

namespace Brirezo.Views.QuestDeckPopup
{
    public class Party : MonoBehaviour
    {
        [System.Serializable]
        public class PartyPair
        {
            public int deckIndex;
            public Sprite sprite;
        }

        [SerializeField] PartyPair[] m_pairs;
        public Image target;

        public void SetPartyImg(int deckIndex)
        {
            // Takes the first matching pair, and with no match or a null sprite the current sprite
            // stays; e.g. pairs for 0 and 1 leave it unchanged for 5.
            var result = m_pairs.Where(i => i.deckIndex == deckIndex).FirstOrDefault();
            if (result == null)
                return;
            if (result.sprite == null)
                return;

            target.sprite = result.sprite;
        }
    }
}
