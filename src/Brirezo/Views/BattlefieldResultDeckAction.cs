/*
 * Shows one deck's result screen. On load it sets the title, feeds the deck and the result's
 * growth_cards to the unit panels and subscribes to their completion; the panels start animating
 * when the view is added. A next press during the animation skips it, and a later press raises
 * ClickNextButtonEvent. On completion, a randomly chosen deck card that levelled up plays a voice
 * clip.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Views.BattlefieldResult;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Brirezo.Views {

	public class BattlefieldResultDeckAction : Core.Action<BattlefieldResultDeckView> {

		public class Args : ActionArgs {
			
			public readonly JsonDictionary resultJson;
			public readonly JsonDictionary deckJson;

			public Args(JsonDictionary resultJson, JsonDictionary deckJson) {

				this.resultJson = resultJson;
				this.deckJson = deckJson;
			}
		}
		
		private BattlefieldResultDeckAction.Args m_args;
		private bool m_animated;
		
		/// <summary>
		/// Has no default handler, so a subscriber must be attached before the second next press.
		/// </summary>
		private System.Action m_clickNextButtonEvent;
		public event System.Action ClickNextButtonEvent
		{
			add
			{
				m_clickNextButtonEvent = (System.Action) Delegate.Combine(m_clickNextButtonEvent, value);
			}
			remove
			{
				m_clickNextButtonEvent = (System.Action) Delegate.Remove(m_clickNextButtonEvent, value);
			}
		}
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {

			var args = (BattlefieldResultDeckAction.Args)eventData.args;
			
			m_args = args;

			view.resultTitle.Initialize((string)args.resultJson["level_name"]);
			
			view.nextButton.OnClickAsObservable().Subscribe(_ => {

				OnClickNextButton();
			});
			
			view.unitPanels.Initialize(args.deckJson, (JsonCollection)args.resultJson["growth_cards"]);
			view.unitPanels.CompleteEvent += OnComplete;
			
			yield break;
		}
		
		private void OnViewAdd () {
		
			view.unitPanels.Play();
		}
		
		private void OnClickNextButton() {
			
			// m_animated is set on a skip as well, so the next press raises the event even if
			// CompleteEvent never fires.
			if (m_animated) {
				
				m_clickNextButtonEvent();
			}
			else {
				
				view.unitPanels.Skip();
				
				m_animated = true;
			}
		}
		
		private void OnComplete() {
			
			// Unsubscribe first so that a repeated completion does not run this method twice.
			view.unitPanels.CompleteEvent -= OnComplete;
			
			m_animated = true;
			
			var growthCardsJson = (JsonCollection)m_args.resultJson["growth_cards"];
			
			var levelupCards = growthCardsJson.FindAll(growthCard => {
				
				// A growth card counts as levelled up only if it has a "level" key with a value
				// above 0.
				return ((JsonDictionary)growthCard).ContainsKey("level") && (int)growthCard["level"] > 0;
			});
			
			if (levelupCards.Count == 0) {
				return;
			}
			
			var cardsJson = (JsonCollection)m_args.deckJson["cards"];
			
			// Keep the deck cards whose card_seq_id matches a levelled-up growth card. For
			// example, deck ids [5, 8, 9] and levelled ids [8, 12] leave only card 8.
			var files = cardsJson.FindAll(cardJson => {
				
				var cardSeqId = (long)cardJson["card_seq_id"];
				
				return levelupCards.Find(i => { return (long)i["card_seq_id"] == cardSeqId; }) != null;
			});
			
			if (files.Count == 0) {
				return;
			}
			
			// The int overload of Random.Range excludes its max, so the index falls in 0 to Count
			// - 1.
			var rid = UnityEngine.Random.Range(0, files.Count);
			
			var card = new Card((JsonDictionary)files[rid]);
			
			var voice = Helpers.SoundHelper.GetCharaVoicePath((int)card.cardId, "v012");
			
			// The clip is loaded by path first and played only from the load callback.
			engine.sound.Voice.LoadAtPath(voice, () => {
				
				engine.sound.Voice.Play((int)card.cardId, "v012", true);
			});
		}
	}
}
