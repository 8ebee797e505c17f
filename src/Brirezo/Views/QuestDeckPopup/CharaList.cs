/*
 * Fills a row of character slots from a card collection and then notifies a listener.
 * SetCharacters hides every slot, shows and populates the slots named by cards whose deckIndex is
 * not -1, and then raises the completion delegate.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using Brirezo.Views;
using Brirezo.Queries;
namespace Brirezo.Views.QuestDeckPopup
{
    public class CharaList : MonoBehaviour
    {
        public Character[] characters;
        public delegate void OnCharacterLoadCompleteDelegate();
        public OnCharacterLoadCompleteDelegate onCharacterLoadCompleteDelegate;

        public void SetCharacters(JsonCollection cardsInfo)
        {
            // Hiding all slots first keeps slots that get no card from the new data from showing
            // stale content.
            foreach (var i in characters)
            {
                i.charaDetail.SetActive(false);
            }
            if (cardsInfo != null)
            {
                var cards = ModelHelper.GetArray<Card>(cardsInfo);
                if (cards != null)
                {
                    foreach (var i in cards)
                    {
                        // Cards with deckIndex -1 are skipped; e.g. a card with slot 2 and
                        // deckIndex 0 fills characters[2] with its icon and status.
                        if (i.deckIndex != -1)
                        {
                            characters[(int)i.slot].charaDetail.SetActive(true);
                            characters[(int)i.slot].charaIcon.Load(ImageHelper.GetCharaResultPath((int)i.cardId));
                            characters[(int)i.slot].unitStatus.Initialize(i);
                        }
                    }
                }
            }

            // This runs even when cardsInfo is null, so the listener is notified after every call.
            if (onCharacterLoadCompleteDelegate != null)
            {
                onCharacterLoadCompleteDelegate();
            }
        }
    }

    public class Character : MonoBehaviour
    {
        public ImageLazyLoader charaIcon;
        public UnitBasicStatus unitStatus;
        public GameObject charaDetail;
    }
}
