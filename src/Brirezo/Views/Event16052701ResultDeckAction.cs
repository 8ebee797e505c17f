/*
 * Result screen showing the floor count and the deck's unit panels with growth from the run.
 * OnViewLoad stores the cards and growth data, initializes the panels and subscribes to their
 * CompleteEvent, and OnViewAdd starts the panel animation. The first tap on next skips the
 * animation, and later taps raise ClickNextButtonEvent. When the animation completes, one card
 * whose growth entry has a positive level is picked at random, matched by card_seq_id, and its
 * "v012" voice is loaded and played.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
	public class Event16052701ResultDeckAction : Brirezo.Core.Action<Event16052701ResultDeckView>
	{
		//-------------------------------------------------------------
		// ActionArgs
		//-------------------------------------------------------------
		public class Args : Brirezo.Core.ActionArgs
		{
			public readonly JsonCollection growthJson;
			public readonly JsonCollection cards;
			public int floorCount;

			public Args (JsonCollection growthJson, JsonCollection cards, int floorCount)
			{
				this.growthJson = growthJson;
				this.cards = cards;
				this.floorCount = floorCount;
			}
		}

		//-------------------------------------------------------------
		// Events
		//-------------------------------------------------------------
		public event System.Action ClickNextButtonEvent;

		JsonCollection m_growthJson;
		JsonCollection m_cards;
		bool m_animated;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			Args args = eventData.args as Args;
			m_growthJson = args.growthJson;
			m_cards = args.cards;
			view.txt_FloorCount.text = args.floorCount.ToString();
			view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());
			view.unitPanels.InitializeIsNotDeck(m_cards, m_growthJson);
			view.unitPanels.CompleteEvent += OnComplete;

			yield break;
		}

		void OnViewAdd()
		{
			view.unitPanels.Play();
		}

		void OnClickNextButton()
		{
			if (m_animated)
			{
				ClickNextButtonEvent();
			}
			else
			{
				// The flag is set here without waiting for CompleteEvent, so the next tap
				// advances.
				view.unitPanels.Skip();
				m_animated = true;
			}
		}

		void OnComplete()
		{
			// Unsubscribed so the completion handling and voice run once per screen.
			view.unitPanels.CompleteEvent -= OnComplete;
			m_animated = true;

			// レベルアップしたユニットを選択からランダムで音声を流す
			JsonCollection growthJsonCollection = m_growthJson;
			// Growth entries without a "level" key or with level 0 are ignored; if none remain, no
			// voice plays.
			var levelupCards = growthJsonCollection.FindAll(growthCard => ((JsonDictionary)growthCard).ContainsKey("level") && ((int)growthCard["level"]) > 0);
			if (levelupCards.Count == 0)
				return;

			// レベルアップしたユニットの中からランダムに再生する
			var units = m_cards;
			var levelupUnits = units.FindAll(cardJson =>
			{
				var cardSeqId = (long)cardJson["card_seq_id"];
				// A card counts as levelled up only if a growth entry shares its card_seq_id.
				return levelupCards.Find(i => (long)i["card_seq_id"] == cardSeqId) != null;
			});
			if (levelupUnits.Count == 0)
				return;

			// 味方ユニットの数から有効な乱数
			int randomIndex = UnityEngine.Random.Range(0, levelupUnits.Count);
			var card = new Brirezo.Models.Card((JsonDictionary)levelupUnits[randomIndex]);
			string path = SoundHelper.GetCharaVoicePath((int)card.cardId, "v012");            // 再生する音声
			// Play runs only after the voice clip has finished loading.
			engine.sound.Voice.LoadAtPath(path, () => {
				engine.sound.Voice.Play((int)card.cardId,
					"v012",
					true);    // 再生
			});
		}
	}
}
