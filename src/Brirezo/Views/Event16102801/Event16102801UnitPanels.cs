/*
 * Keeps six status panels made from a prefab under this transform, fills them from card data,
 * starts or skips their animations, and raises CompleteEvent once every panel reports done.
 * Unfilled panels are emptied, which marks them complete, so completion waits only on panels that
 * got a card. Each panel's CompleteEvent is routed to OnComplete, and setPanels removes that
 * handler before panels are reused so it never stacks. The level-up sound started in Play is
 * stopped when everything completes.
 */
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Components.BattleResult;
using DI = Or.DI;

namespace Brirezo.Views.Event16102801
{
    public class Event16102801UnitPanels : MonoBehaviour
    {
        [SerializeField]
        private GameObject UnitStatusPanelObj;
        /// <summary>
        /// The panel array is sized by this value and every loop runs to it, so the two must match.
        /// </summary>
        private int panelsCount = 6;

        public event System.Action CompleteEvent;
        private Event16102801UnitStatusPanel[] m_panels;
        public void Initialize (JsonDictionary deckJson, JsonCollection growthCardsJson) {
            setPanels();
            var cards = (JsonCollection)deckJson["cards"];
            cards.ForEach(
                (cardJson)=>{
                    var card = cardJson.dictionary;
                    // The growth entry for a card is the one whose "card_seq_id" equals the
                    // card's.
                    var growth = (JsonDictionary)growthCardsJson.Find((i)=>{
                        return i["card_seq_id"] == card["card_seq_id"];
                    });
                    // The card's "slot" value is the array index, so it must lie in 0..5.
                    var panel = m_panels[(int)card["slot"]];
                    panel.Initialize (card, growth);
                    panel.CompleteEvent += OnComplete;
                }
            );
            // When no card was placed, all panels are empty and complete, so this raises
            // CompleteEvent at once; otherwise it has no effect.
            OnComplete();
        }
		/// <summary>
		/// Rebuilds the panels from scratch and fills them in list order instead of by slot; the
		/// returned Coroutine is always null.
		/// </summary>
		public Coroutine InitializeIsNotDeck(List<JsonObject> cards, JsonCollection growthCardsJson ){
			if (m_panels != null) {
				for (var i = 0; i < panelsCount; i ++) {
					GameObject.Destroy(m_panels[i].gameObject);
				}
				m_panels = null;
			}
			setPanels();
			var count = 0;
			cards.ForEach(
				(cardJson)=>{
					var card = cardJson.dictionary;
					var growth = growthCardsJson.Find((i)=>{
						return (long)i.dictionary["card_seq_id"] == (long)card["card_seq_id"];
					}).dictionary;
					// Cards take panels in order, so at most six cards fit.
					var panel = m_panels[count];
					panel.Initialize (card, growth);
					panel.CompleteEvent += OnComplete;
					count++;
				}
			);
			OnComplete();
			return null;
		}
        /// <summary>
        /// Reuses existing panels by emptying them and detaching OnComplete, or creates six new
        /// ones on the first call; either way every panel starts out complete.
        /// </summary>
        private void setPanels(){
            if (m_panels != null) {
                for (var i = 0; i < panelsCount; i ++) {
                    m_panels[i].Empty ();
                    m_panels[i].CompleteEvent -= OnComplete;
                }
            } else {
                m_panels = new Event16102801UnitStatusPanel[panelsCount];
                for (var i = 0; i < panelsCount; i ++) {
                    var obj = Instantiate (UnitStatusPanelObj) as GameObject;
                    obj.transform.SetParent (transform);
                    m_panels[i] = obj.GetComponent<Event16102801UnitStatusPanel>();
                    m_panels[i].Empty ();
                }
            }
        }

        public void Play () {
        	var needLevelup = false;
            System.Array.ForEach (m_panels, (i)=>{
            	// A panel returns true only when it starts a growth animation, so the sound plays
            	// if at least one unit gains exp.
            	needLevelup |= i.Play ();
            });
            if(needLevelup){
            	DI.Container.Get<SoundService> ().Se.Play ("_30800600", false);

            }
        }
        public void Skip () {
            System.Array.ForEach (m_panels, (i)=>{
                i.Skip ();
            });
        }

        private void OnComplete(){
            // Each panel's completion calls this, and only the call that finds every panel
            // complete goes on to stop the sound and show stat increases.
            if (System.Array.TrueForAll (m_panels, (i) => i.isCompleted)) {
            	DI.Container.Get<SoundService> ().Se.Stop ("_30800600");
                System.Array.ForEach (m_panels, (i)=>{
                    i.PlayUpValue();
                });
                CompleteEvent();
            }
        }
    }
}
