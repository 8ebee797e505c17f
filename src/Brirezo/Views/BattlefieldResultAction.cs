/*
 * Runs the result sequence. After loading all decks over RPC it shows the prize screen, then one
 * deck screen per deck with cards, then moves to MypageAction. Each screen is a sub-action whose
 * ClickNextButtonEvent removes it and starts the next. m_decksJson is consumed from the front, so
 * the deck being shown is always index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Brirezo.Core;
using Brirezo.Views.BattlefieldResult;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Services;
using UniRx;

namespace Brirezo.Views {

	public class BattlefieldResultAction : Core.Action<BattlefieldResultView> {

		public class Args : ActionArgs {

			public readonly JsonDictionary resultJson;

			public Args(JsonDictionary resultJson) {

				this.resultJson = resultJson;
			}
		}
		
		private JsonCollection m_decksJson;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {

			var args = (BattlefieldResultAction.Args)eventData.args;



			// fetch decks
			var response = engine.rpc.ObtainResponse ();
			
			// Decks load before the prize view is added, so m_decksJson is set by the time
			// ShowDeckView can run; ShowDeckView depends on it being set.
			yield return engine.rpc.CallWait (Commands.Deck.GetAll(), response);
			
			m_decksJson = (JsonCollection)response.result;

			ShowPrizeView(args);
		}
		
		private void OnViewMoved() {
			
			engine.sound.Bgm.Play("quest_result", true);
		}

		private void ShowPrizeView(BattlefieldResultAction.Args args) {

			// This callback runs once the prize action has been added, so GetAction finds it and
			// the next-button handler can be attached.
			dispatcher.AddAction<BattlefieldResultPrizeAction>(args, _ => {

				var action = dispatcher.GetAction<BattlefieldResultPrizeAction>();

				action.ClickNextButtonEvent += () => {

					// remove self
					dispatcher.RemoveAction<BattlefieldResultPrizeAction>();
					
					// move next displaying
					ShowDeckView(args);
				};
			});
		}
		
		private void ShowDeckView(BattlefieldResultAction.Args args) {
			
			var firstCardsJson = GetCardsByDeck(m_decksJson);
			// With no deck that has cards, the deck screens are skipped and the sequence goes
			// straight to Finish.
			if (firstCardsJson == null || firstCardsJson.Count == 0) {
				Finish();
				return;
			}
			// GetCardsByDeck has already dropped the leading card-less entries, so index 0 is the
			// deck whose cards were just found.
			var deckArgs = new BattlefieldResultDeckAction.Args(args.resultJson, (JsonDictionary)m_decksJson[0]);
			
			dispatcher.AddAction<BattlefieldResultDeckAction>(deckArgs, _ => {
				
				var action = dispatcher.GetAction<BattlefieldResultDeckAction>();
				
				action.ClickNextButtonEvent += () => {
					
					// remove self
					dispatcher.RemoveAction<BattlefieldResultDeckAction>();
					
					// Drop the deck just shown so that GetCardsByDeck looks at the next one. For
					// example, with decks [A, B without a cards key, C], removing A makes
					// GetCardsByDeck drop B and return C's cards. An entry whose cards list is
					// empty ends the sequence instead.
					m_decksJson.RemoveAt(0);
					
					var cardsJson = GetCardsByDeck(m_decksJson);
					
					if (cardsJson != null && cardsJson.Count > 0) {
						
						// move next displaying
						ShowDeckView(args);
					}
					else {
					
						Finish();
					}
				};
			});
		}

		private void Finish() {
			
			dispatcher.MoveAction<MypageAction> (new MypageAction.Args("battle"));
		}
		
		/// <summary>
		/// Returns the entry itself if it is a collection, otherwise its "cards" value. An entry
		/// with neither is removed from the caller's list and the search recurses. The result is
		/// null once the list is empty.
		/// </summary>
		private JsonCollection GetCardsByDeck(JsonCollection decksJson) {
			
			JsonCollection cardsJson = null;
			
			if (decksJson.Count > 0) {
				
				var deckJson = decksJson[0];
				
				if (deckJson.IsCollection) {
					
					cardsJson = (JsonCollection)deckJson;
				}
				else if (((JsonDictionary)deckJson).ContainsKey("cards")) {
					
					cardsJson = (JsonCollection)deckJson["cards"];
				}
				else {
				
					decksJson.RemoveAt(0);
					
					return GetCardsByDeck(decksJson);
				}
			}

			return cardsJson;
		}
	}
}
