/*
 * Lays out six unit status panels for a battle result, fills them from card JSON and matching
 * growth entries, and raises CompleteEvent once every panel has finished. Panels are created once
 * and reused; unused ones stay empty, which counts as completed. Play starts all panels and a
 * looping sound if any panel has growth to animate. Each panel's CompleteEvent calls back
 * OnComplete, which, once all panels are done, stops that sound, starts the stat-increase
 * animations and raises CompleteEvent.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Components.UI;

namespace Brirezo.Components.BattleResult
{
    public class UnitPanels : MonoBehaviour
    {
        [SerializeField] GameObject UnitStatusPanelObj;
        
        UnitStatusPanel[] m_panels;
        int panelsCount = 6;

        public event Action CompleteEvent;

        public void Initialize(JsonDictionary deckJson, JsonCollection growthCardsJson)
        {
            setPanels();

            JsonCollection cards = (JsonCollection)deckJson["cards"];
            cards.ForEach(cardJson => {
                Card card = new Card((JsonDictionary)cardJson);
                // Growth is matched by card_seq_id; a card with no match gets null, which the
                // panel shows as damaged with no gains.
                JsonDictionary growth = (JsonDictionary)growthCardsJson.Find(i => ((long)i["card_seq_id"]) == card.cardSeqId);

                // Deck cards go to the panel at their slot, so slot has to fall within 0 to 5.
                UnitStatusPanel panel = m_panels[card.slot];
                panel.Initialize(card, growth);
                panel.CompleteEvent += OnComplete;
            });
            // Filled panels start incomplete, so this does nothing then; with no cards, every
            // panel is empty and complete, and CompleteEvent fires at once.
            OnComplete();
        }

        public void InitializeIsNotDeck(JsonCollection cards, JsonCollection growthCardsJson)
        {
            setPanels();

            int count = 0;
            cards.ForEach(cardJson => {
                Card card = new Card((JsonDictionary)cardJson);
                JsonDictionary growth = (JsonDictionary)growthCardsJson.Find(i => ((long)i["card_seq_id"]) == card.cardSeqId);

                // Cards fill panels in list order from index 0; six fit.
                UnitStatusPanel panel = m_panels[count];
                panel.Initialize(card, growth);
                panel.CompleteEvent += OnComplete;
                ++count;
            });
            OnComplete();
        }

        private void setPanels()
        {
            // Panels are built only on the first call; later calls reuse the same six.
            if (m_panels != null)
            {
                return;
            }

            m_panels =  new UnitStatusPanel[panelsCount];
            for (int i = 0; i < panelsCount; ++i)
            {
                GameObject panelObj = MonoBehaviour.Instantiate(UnitStatusPanelObj);
                panelObj.transform.SetParent(this.transform);
                m_panels[i] = panelObj.GetComponent<UnitStatusPanel>();
                m_panels[i].Empty();
            }
        }

        public void Play()
        {
            bool needLevelup = false;
            Array.ForEach(m_panels, i => 
            {
                // The |= keeps the loop running over every panel so each one starts; it is true
                // when any panel started an animation.
                needLevelup |= i.Play();
            });
            if(needLevelup)
            {
                Container.Get<SoundService>().Se.Play("_30800600", false);          
            }

        }

        public void Skip()
        {
            Array.ForEach(m_panels, i => i.Skip());
        }

        private void OnComplete()
        {
            if (Array.TrueForAll(m_panels, i => i.isCompleted))
            {
                Container.Get<SoundService>().Se.Stop("_30800600");
                Array.ForEach(m_panels,i => i.PlayUpValue());
                CompleteEvent();
            }
        }
    }
}
