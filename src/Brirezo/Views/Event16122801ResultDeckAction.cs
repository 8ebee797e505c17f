/*
 * Drives a result screen that plays unit panel growth animations and then passes control on
 * through ClickNextButtonEvent. OnViewLoad fills the panels from the card and growth data and
 * subscribes to their completion, and OnViewAdd starts them. The first press of the next button
 * skips the animation, and a later press raises the event. On completion, one card that gained
 * levels is picked at random and its voice line is loaded and played.
 */
using Brirezo.Components.BattleResult;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Brirezo.Views {
	public class Event16122801ResultDeckAction : global::Brirezo.Core.Action<Event16122801ResultDeckView> {

		public class Args : ActionArgs {
			public readonly JsonCollection growthJson;
			public readonly JsonCollection cards;
			public string elevation;

			public Args(JsonCollection growthJson, JsonCollection cards, string elevation) {
				this.growthJson = growthJson;
				this.cards = cards;
				this.elevation = elevation;
			}
		}

		private JsonCollection m_growthJson;
		private JsonCollection m_cards;
		private bool m_animated = false;

		/*
		 * イベント
		 */

		private System.Action onClickNextButtonListener;
		public event System.Action ClickNextButtonEvent {
			add { onClickNextButtonListener += value; }
			remove { onClickNextButtonListener -= value; }
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			var args = eventData.args as Args;
			m_growthJson = args.growthJson;
			m_cards = args.cards;
			view.txt_FloorCount.text = args.elevation;

			view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());

			view.unitPanels.InitializeIsNotDeck(m_cards, m_growthJson);
			view.unitPanels.CompleteEvent += OnComplete;

			yield break;
		}

		private void OnViewAdd() {
			view.unitPanels.Play();
		}

		private void OnClickNextButton() {
			// Before completion a press only skips; OnComplete also sets m_animated, so after the
			// animation finishes on its own a single press raises the event.
			if (m_animated) {
				onClickNextButtonListener();
			}
			else {
				view.unitPanels.Skip();
				m_animated = true;
			}
		}

		private void OnComplete() {
			// Unsubscribed at once so the completion logic runs a single time even if the panels
			// report completion again.
			view.unitPanels.CompleteEvent -= OnComplete;
			m_animated = true;

			// A growth entry counts as a level-up only if it has a level key above 0; these
			// entries are matched to cards by card_seq_id.
			var levelupCards = m_growthJson.FindAll(growthCard =>
			                                        ((JsonDictionary)growthCard).ContainsKey("level") && (int)growthCard["level"] > 0);
			if(levelupCards.Count == 0){
				return;
			}
			var cards = m_cards.FindAll(cardJson => {
				var cardSeqId = (long)cardJson["card_seq_id"];
				return levelupCards.Find(i => (long)i["card_seq_id"] == cardSeqId) != null;
			});
			if(cards.Count == 0){
				return;
			}

			// Range with int bounds excludes the upper bound, so index runs from 0 to cards.Count
			// - 1.
			var index = UnityEngine.Random.Range(0, cards.Count);
			var card = new Card((JsonDictionary)cards[index]);
			var voicePath = SoundHelper.GetCharaVoicePath((int)card.cardId, "v012");
			// Playback starts only after the clip at voicePath has finished loading.
			engine.sound.Voice.LoadAtPath(voicePath, () => {
				engine.sound.Voice.Play((int)card.cardId, "v012");
			});
		}
	}

}
