/*
 * Shows the result screen after a bath event. It reads "cards", "add_exp" and "growth_cards" from
 * the passed dictionary and fetches every card over RPC. It keeps the cards whose card_seq_id
 * appears in "cards" and flags the first-bath ones. It then shows them in pages of at most six in
 * the unit panels. The next button first skips the running animation, then drops the shown page
 * and loads the next one, removing the action when no cards remain.
 */
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniLinq;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

namespace Brirezo.Views
{
	public class Event16102801WomenBathInResultAction : Brirezo.Core.Action<Event16102801WomenBathInResultView>
	{
		#region IAction implementation

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			var args = (Args)eventData.args;
			m_args = args;
			// Without both entries there is nothing to show, so the action removes itself before
			// any RPC.
			if(!m_args.getInfo.ContainsKey("cards") || !m_args.getInfo.ContainsKey("add_exp")) {
				RemoveSelf();
				yield break;
			}

			m_growthCards = m_args.getInfo["growth_cards"].collection;
			m_exp = (int)m_args.getInfo["add_exp"];

			// 全カード情報取得
			var cardRes = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(CardBox.GetCardsAll(false), cardRes);

			m_cards = cardRes.result.collection;

			// レベルアップしたカード一覧
			m_cardList = m_cards.Where(i => m_args.getInfo["cards"].collection.FirstOrDefault(j => (long)j.dictionary["card_seq_id"] == (long)i.dictionary["card_seq_id"]) != null).ToList();

			// 初入浴カードチェック
			int i2 = 0;
			// The flag is written into the fetched card objects so the panels can read it; i2
			// tracks the foreach position.
			foreach(var card in m_cardList) {
				if(m_args.getInfo["cards"].collection.Where(i => (i.dictionary.ContainsKey("is_first_bath") && (bool)i.dictionary["is_first_bath"]) && ((long)card.dictionary["card_seq_id"] == (long)i.dictionary["card_seq_id"])).FirstOrDefault() != null) {
					// 初入浴カードフラグを加える
					m_cardList[i2].dictionary.AddObject("is_first_bath", true);
				}
				i2++;
			}

			// For example, 14 cards are shown as pages of 6, 6 and 2.
			var count = GetCardCount(m_cardList);
			if (count <= 0) {
				RemoveSelf();
				yield break;
			}

			// ユニット情報
			view.unitPanels.CompleteEvent += OnComplete;
			// OnComplete unsubscribes itself, so it is subscribed again for each page.
			yield return view.unitPanels.InitializeIsNotDeck(m_cardList.GetRange(0, count), m_growthCards);
			m_nowCount = count;

			view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());
			view.exp.text = m_exp.ToString();
		}

		/// <summary>
		/// Page size is capped at six: 4 cards give 4, and 9 cards give 6.
		/// </summary>
		private int GetCardCount (List<JsonObject> cards)
		{
			int count = 0;
			if(cards.Count >= 6) {
				count = 6;
			}else{
				count = cards.Count;
			}

			return count;
		}

		/// <summary>
		/// Unlike OnViewLoad, this wraps setup in the loading modal, starts playback itself and
		/// clears m_animated so the next press skips.
		/// </summary>
		IEnumerator ShowDeckView ()
		{
			var count = GetCardCount(m_cardList);

			if (count <= 0) {
				RemoveSelf();
				yield break;
			}

			m_animated = false;

			Container.Get<ModalService>().OpenLoading();

			//ユニット情報
			view.unitPanels.CompleteEvent += OnComplete;
			yield return view.unitPanels.InitializeIsNotDeck(m_cardList.GetRange(0, count), m_growthCards);
			m_nowCount = count;

			Container.Get<ModalService>().CloseLoading();

			view.unitPanels.Play();
		}

		/// <summary>
		/// Starts playback of the first page, which OnViewLoad only prepares.
		/// </summary>
		void OnViewAdd ()
		{
			view.unitPanels.Play();
		}

		/// <summary>
		/// With 9 cards and a first page of 6, a press after the animation removes 6 and shows the
		/// remaining 3.
		/// </summary>
		void OnClickNextButton()
		{
			if (m_animated) {
				if (m_cardList.Count <= 0) {
					RemoveSelf();
					return;
				}
				m_cardList.RemoveRange(0, m_nowCount);
				if (m_cardList != null && m_cardList.Count > 0){
					StartCoroutine(ShowDeckView());
				} else {
					RemoveSelf();
				}
			} else {
				view.unitPanels.Skip();
				m_animated = true;
			}
		}

		/// <summary>
		/// Plays the "v012" voice of one random card in m_cardList whose growth entry has a level
		/// above zero.
		/// </summary>
		private void OnComplete()
		{
			view.unitPanels.CompleteEvent -= OnComplete;
			m_animated = true;

			// 絆レベルが上がるカードがない時に終了
			List<JsonObject> levelupCards = m_growthCards.FindAll(
				growthCard => ((JsonDictionary)growthCard).ContainsKey("level") &&
				(int)growthCard["level"] > 0
			);

			if (levelupCards.Count == 0) {
				return;
			}

			List<JsonObject> targets = m_cardList.FindAll(
				cardJson =>
				{
					var cardSeqId = (long)cardJson["card_seq_id"];
					return levelupCards.Find(i => (long) i["card_seq_id"] == cardSeqId) != null;
				}
			);

			if (targets.Count == 0) {
				return;
			}
			// The upper bound is exclusive, so the index stays within targets.
			int random = UnityEngine.Random.Range(0, targets.Count);

			string audioPath = SoundHelper.GetCharaVoicePath((int)targets[random].dictionary["card_id"], "v012");
			engine.sound.Voice.LoadAtPath(audioPath, () => engine.sound.Voice.Play((int)targets[random].dictionary["card_id"], "v012", true));
		}


		#endregion
		public class Args : ActionArgs
		{
			public readonly JsonDictionary getInfo;

			public Args(JsonDictionary getInfo)
			{
				this.getInfo = getInfo;
			}
		}

		Args m_args;
		/// <summary>
		/// Cards not yet dismissed; the first m_nowCount of them form the page on screen.
		/// </summary>
		List<JsonObject> m_cardList = new List<JsonObject>();
		bool m_animated;
		JsonCollection m_cards;
		JsonCollection m_growthCards;
		int m_exp;
		int m_nowCount;
	}
}
