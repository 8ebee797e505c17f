/*
 * Runs a deck-selection popup that comes before a stage quest or a large boss battle, or that is
 * used only to pick a deck. On view load it reads the args and picks a random voice variant. It
 * then fetches the available voices for the relevant cards over RPC and preloads one per card, and
 * sets up the popup for the quest kind, wiring its button handlers. Whenever the chosen deck
 * changes, a check enables or disables the start button. It looks at whether the deck has cards
 * and, for stage quests, whether a required card is in it. Confirming or starting writes the deck
 * number back to UserSettingsService before returning a result or moving to the battle action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine.UI;
using UniRx;
using UniLinq;
using UnityEngine;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class QuestDeckPopupAction : Brirezo.Core.Action<QuestDeckPopupView>
	{
		/// <summary>
		/// Stage data from the args. It is null when the boss constructor of Args was used, so
		/// large boss paths must not rely on it.
		/// </summary>
		private JsonDictionary m_selectStageInfo;
		private JsonDictionary m_foodLineup;
		/// <summary>
		/// Set only in DeckParamSet_LargeBoss and read when the large boss battle starts.
		/// </summary>
		private long m_bossID;
		private long[] m_itemIDs;
		/// <summary>
		/// Maps each card id, as a string, to the collection of voice names that card has, as
		/// returned by CardBook.GetCardsVoices.
		/// </summary>
		private JsonDictionary m_voices;
		/// <summary>
		/// Either 0 or 1. When it is 1 and a card has "v032", that voice replaces the default
		/// "v014".
		/// </summary>
		private int m_voice_select;
		// 作成中デッキのナンバー
		private int m_selectDeckNumber;
		// デッキ状態の確認後、ユーザーが変更した場合のために元の番号を保管
		private int m_DefaultSelectedDeckIndex;
		// クエスト種別
		private string m_questKind = "main";
		// 引数
		private Args m_args;

		/// <summary>
		/// The first constructor serves stage quests and leaves bossID at 0 and itemIDs null. The
		/// second serves large boss battles and leaves stageInfo and foodLineup null.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly JsonCollection decks;
			public readonly JsonDictionary stageInfo;
			public readonly JsonDictionary foodLineup;
			public readonly string questKind;
			public readonly long bossID;
			public readonly long[] itemIDs;

			public Args(JsonCollection decks, JsonDictionary stageInfo, JsonDictionary foodLineup, string questKind)
			{
				this.decks = decks;
				this.stageInfo = stageInfo;
				this.foodLineup = foodLineup;
				this.questKind = questKind;
			}

			public Args(JsonCollection decks, long bossID, long[] itemIDs, string questKind)
			{
				this.decks = decks;
				this.bossID = bossID;
				this.itemIDs = itemIDs;
				this.questKind = questKind;
			}
		}
		/// <summary>
		/// Returned on close for every kind except DeckSelectOnly; OnClickCloseButton always passes
		/// true.
		/// </summary>
		public class Result : ActionResult
		{
			public bool isCloseButtonRemove;
			public Result(bool _isCloseButtonRemove)
			{
				this.isCloseButtonRemove = _isCloseButtonRemove;
			}
		}

		/// <summary>
		/// Returned only in DeckSelectOnly mode. It carries either the confirmed deck or the deck
		/// that was selected when the popup opened.
		/// </summary>
		public class DeckSelectResult : ActionResult
		{
			public int selcetedDeckID;
			public DeckSelectResult(int _selcetedDeckID)
			{
				this.selcetedDeckID = _selcetedDeckID;
			}
		}
		/// <summary>
		/// Raises the view load event.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Assumes the event args are this class's Args; any other type throws on the cast.
			m_args = (Args)eventData.args;
			m_selectStageInfo = m_args.stageInfo;
			m_foodLineup = m_args.foodLineup;
			m_questKind = m_args.questKind;

			// 会話ボイスの内容を選択
			setVoiceSelect ();

			// A character story loads the voice of the single stage card, while other kinds gather
			// the leader of each deck. Either way, m_voices is filled before any start handler can
			// read it.
			if (m_questKind == "character_story")
			{
				// 編成する社員カードのセット
				yield return StartCoroutine(setCharaStoryCards());
			}
			else
			{
				// 編成する社員カードのセット
				yield return StartCoroutine(setCards());
			}

			// The helper unit is shown only when stage info exists and carries a "helper" entry.
			if (m_selectStageInfo != null && m_selectStageInfo.ContainsKey("helper")) {
				view.helperUnit.gameObject.SetActive(true);
				view.helperUnit.Initialize(m_selectStageInfo["helper"]);
			}

			// Kinds other than DeckSelectOnly and large_boss, including character_story, take the
			// stage quest setup.
			switch (m_questKind)
			{
			case "DeckSelectOnly":
				DeckParamSet_DeckSelectOnly();
				break;
			case "large_boss":
				DeckParamSet_LargeBoss();
				break;
			default:
				DeckParamSet_Quest();
				break;
			}

			// Evaluates the start button for the deck chosen in LoadDeckIndex; later deck changes
			// reach the same check through the selector's ChangeEvent.
			NeedCardFormedChk(m_selectDeckNumber);
		}

		/// <summary>
		/// 会話ボイスの内容を選択.
		/// </summary>
		private void setVoiceSelect(){
			// The int overload of Random.Range excludes the upper bound, so the result is 0 or 1
			// with roughly equal chance.
			m_voice_select = UnityEngine.Random.Range (0, 2);
		}

		/// <summary>
		/// 編成する社員カードのセット
		/// </summary>
		private IEnumerator setCards()
		{
			// Keeps the first leader card of each deck. Decks without a "cards" entry or without a
			// leader add nothing, so there may be fewer ids than decks.
			List<JsonDictionary> ldr_cards = new List<JsonDictionary>();
			foreach (JsonDictionary deck in m_args.decks)
			{
				if(deck.ContainsKey("cards"))
				{
					JsonCollection cards = (JsonCollection)deck["cards"];
					// Casting "leader" to bool requires every card in the deck to carry that key.
					if (cards.Where (i => (bool)i["leader"]).FirstOrDefault () != null) {
						ldr_cards.Add((JsonDictionary)cards.Where(i => (bool)i["leader"]).FirstOrDefault());
					}
				}
			}

			List<int> cardIds = new List<int>();
			List<string> voiceNames = new List<string>();
			for (int i = 0; i < ldr_cards.Count; i++){
				cardIds.Add((int)ldr_cards[i]["card_id"]);
			}

			var response = engine.rpc.ObtainResponse();
			// Waits for the RPC to finish; the result dictionary is keyed by the string form of
			// each card id.
			yield return engine.rpc.CallWait(CardBook.GetCardsVoices(cardIds.ToArray()), response);
			m_voices = response.result.dictionary;

			for (int i = 0; i < cardIds.Count; i++)
			{
				// Example: if card 7's list contains "v032" and m_voice_select is 1, "v032" is
				// chosen. With m_voice_select 0, or without "v032", the card gets "v014".
				if (m_voices[cardIds[i].ToString()].collection.Where (j => (string)j == "v032").FirstOrDefault () != null && m_voice_select == 1) {
					voiceNames.Add ("v032");
				} else {
					voiceNames.Add ("v014");
				}
			}

			// cardIds and voiceNames are built in the same order, so each voice name pairs with
			// the card at the same index.
			DI.Container.Get<SoundService>(null).Voice.LoadVoice (cardIds.ToArray (), voiceNames.ToArray (), null);

			// Loads the effect into normalPlayer, which CheckLWFPlayer later plays for every kind
			// except character_story.
			view.recieve.normalPlayer.Load ("lwf/sp_button_eft.lwfdata/sp_button_eft");
		}

		/// <summary>
		/// 編成する社員カードのセット　キャラクターストーリー用
		/// </summary>
		private IEnumerator setCharaStoryCards()
		{
			// Requires stage info with a "card_id"; only that one card's voice is fetched.
			int[] cardIds = new int[]{(int)m_selectStageInfo["card_id"]};

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(CardBook.GetCardsVoices(cardIds), response);
			m_voices = response.result.dictionary;

			// The voices are looked up by the string form of card_id, even though the request used
			// the int value.
			JsonCollection voices = (JsonCollection)m_voices[(string)m_selectStageInfo["card_id"]];
			List<string> voiceNames = new List<string> ();

			if (voices.Where (i => (string)i == "v032").FirstOrDefault () != null && m_voice_select == 1) {
				voiceNames.Add ("v032");
			} else {
				voiceNames.Add ("v014");
			}

			DI.Container.Get<SoundService>(null).Voice.LoadVoice (cardIds, voiceNames.ToArray (), null);

			// Loads the effect into charaPlayer, the player CheckLWFPlayer uses in the
			// character_story branch.
			view.recieve.charaPlayer.Load ("lwf/sp_button_eft.lwfdata/sp_button_eft");
		}

		/// <summary>
		/// Hides the quest receive panel, skip buttons and boss items and shows a dedicated confirm
		/// button instead. The title appears only when stage info carries "quest_name".
		/// </summary>
		private void DeckParamSet_DeckSelectOnly()
		{
			// パラメータ系
			view.DeckSelectOnlyButton.gameObject.SetActive(true);
			view.LargeBossItems.SetActive(false);
			view.recieve.gameObject.SetActive(false);
			view.skipButtons.gameObject.SetActive(false);
			if (m_selectStageInfo != null && m_selectStageInfo.ContainsKey("quest_name"))
			{
				view.title.Initialize((string)m_selectStageInfo["quest_name"]);
			}
			else
			{
				view.title.gameObject.SetActive(false);
			}

			// 前回のデッキ情報をロード
			LoadDeckIndex(false);

			// 処理系
			view.closeButton.onClick.AddListener(() => OnClickCloseButton());
			view.DeckSelectOnlyButton.onClick.AddListener(() => OnClickDeckSelectOnlyButton());

			setSkillItem();
		}

		/// <summary>
		/// Copies the boss id and item ids from the args so OnClickLargeBossEnterButton can pass
		/// them on.
		/// </summary>
		private void DeckParamSet_LargeBoss()
		{
			m_bossID = m_args.bossID;
			m_itemIDs = m_args.itemIDs;
			LargeBossItem largeBossItem = view.LargeBossItems.GetComponent<LargeBossItem>();

			// パラメータ系
			view.LargeBossItems.SetActive(true);
			view.DeckSelectOnlyButton.gameObject.SetActive(false);
			view.recieve.gameObject.SetActive(false);
			view.skipButtons.gameObject.SetActive(false);
			// Requires a LargeBossItem component on the LargeBossItems object for the title
			// sprite.
			view.oparation_title.sprite = largeBossItem.largeBoss_oparation_title;
			view.LargeBossEnterButton.gameObject.SetActive(true);

			// 前回のデッキ情報をロード
			LoadDeckIndex(true);

			// 処理系
			view.closeButton.onClick.AddListener(() => OnClickCloseButton());
			view.LargeBossEnterButton.onClick.AddListener(() => OnClickLargeBossEnterButton());

			setSkillItem();
		}

		/// <summary>
		/// Requires non-null stage info with "quest_name". Unlike the other setups, it does not
		/// guard against a missing stage info.
		/// </summary>
		private void DeckParamSet_Quest()
		{
			// パラメータ系
			view.LargeBossItems.SetActive(false);
			view.title.Initialize((string)m_selectStageInfo["quest_name"]);
			view.skipButtons.SetSkipButton(m_questKind, m_selectStageInfo);
			view.recieve.Initialize(m_questKind, m_selectStageInfo);

			// 前回のデッキ情報をロード
			LoadDeckIndex(false);

			// 処理系
			view.recieve.questButton.OnClickAsObservable().Subscribe(_ => OnClickRecieveButton());
			// Both receive buttons call the same handler; the quest kind decides which path that
			// handler takes.
			view.recieve.charaStoryButton.OnClickAsObservable().Subscribe(_ => OnClickRecieveButton());
			view.skipButtons.onSkipButton.onClick.AddListener(() => OnClickOnSkipButton());
			view.skipButtons.offSkipButton.onClick.AddListener(() => OnClickOffSkipButton());
			view.closeButton.onClick.AddListener(() => OnClickCloseButton());

			setSkillItem();
		}

		/// <summary>
		/// Restores the saved deck number and falls back to deck 0 when the saved deck has no
		/// cards. Example: saved deck 2 is empty, so both the selection and the default become 0.
		/// m_DefaultSelectedDeckIndex is what gets written back when an empty deck is picked or
		/// DeckSelectOnly is cancelled.
		/// </summary>
		private void LoadDeckIndex(bool _isLargeBoss)
		{
			// 前回のデッキ情報をロード
			m_selectDeckNumber = 0;
			m_selectDeckNumber = DI.Container.Get<UserSettingsService>(null).selectDeckNumber;
			view.deckSelector.gameObject.SetActive(true);
			view.deckSelector.SetData(m_args.decks, _isLargeBoss);

			if (isDeckNull(m_selectDeckNumber))
			{
				m_selectDeckNumber = 0;
				m_DefaultSelectedDeckIndex = 0;
			}
			else
			{
				m_DefaultSelectedDeckIndex = m_selectDeckNumber;
			}

			// Each deck change reruns the start check. The handler is added once per load, because
			// each setup path calls this method once.
			view.deckSelector.ChangeEvent += delegate(int deckNumber)
			{
				NeedCardFormedChk(deckNumber);
			};

			view.deckSelector.Select(m_selectDeckNumber, 0);
		}

		/// <summary>
		/// The skill button is shown and subscribed only when the territory is open and the kind is
		/// not large_boss. Otherwise its active state is left as the view set it.
		/// </summary>
		private void setSkillItem()
		{
			if (engine.user.status.isTerritoryOpened && m_questKind != "large_boss")
			{
				view.skillSetButton.gameObject.SetActive(true);
				view.skillSetButton.OnClickAsObservable().Subscribe(_ => OnClickSetSkillButton());
			}
		}

		/// <summary>
		/// Returns true when there is no selector, when the deck has no "cards" entry, or when that
		/// collection is empty.
		/// </summary>
		private bool isDeckNull(int deckNumber)
		{
			if (view.deckSelector != null)
			{
				JsonDictionary deckJson = (JsonDictionary)(view.deckSelector.GetDeckJson(deckNumber));

				if(!deckJson.ContainsKey("cards") || deckJson["cards"].collection.Count == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		// 指定のデッキでスタート出来るかの確認
		private void NeedCardFormedChk(int deckNumber)
		{
			switch (m_questKind)
			{   
			case "DeckSelectOnly":
				
				if (isDeckNull(deckNumber))
				{
					DI.Container.Get<UserSettingsService>(null).selectDeckNumber = m_DefaultSelectedDeckIndex;
					view.DeckSelectOnlyButton.interactable = false;
				}
				else
				{
					view.DeckSelectOnlyButton.interactable = true;
				}

				break;

			case "large_boss":

				if (isDeckNull(deckNumber))
				{
					DI.Container.Get<UserSettingsService>(null).selectDeckNumber = m_DefaultSelectedDeckIndex;
					view.LargeBossEnterButton.interactable = false;
				}
				else
				{
					view.LargeBossEnterButton.interactable = true;
				}

				break;

			default:

				if (isDeckNull(deckNumber))
				{
					view.recieve.questButton.interactable = false;
					view.recieve.charaStoryButton.interactable = false;
					DI.Container.Get<UserSettingsService>(null).selectDeckNumber = m_DefaultSelectedDeckIndex;
					CheckLWFPlayer();
				}
				else
				{
					// When stage info is null, the button states are left as they were before the
					// check.
					if (m_selectStageInfo != null)
					{
						JsonDictionary deckJson = (JsonDictionary)(view.deckSelector.GetDeckJson(deckNumber));

						// A requirement applies only when need_card_id is non-zero and
						// need_card_name is non-empty. Example: honor code "A" and name "B"
						// produce 社員「AB」が配属された部隊でのみ出撃できます.
						if ((int)m_selectStageInfo["need_card_id"] != 0 && !string.IsNullOrEmpty((string)m_selectStageInfo["need_card_name"]))
						{
							view.noteText.text = "社員「";

							if(m_selectStageInfo.ContainsKey("need_card_honor_code") && !string.IsNullOrEmpty((string)m_selectStageInfo["need_card_honor_code"]))
							{
								view.noteText.text = view.noteText.text + (string)m_selectStageInfo["need_card_honor_code"];
							}

							view.noteText.text = view.noteText.text + (string)m_selectStageInfo["need_card_name"] + "」が配属された部隊でのみ出撃できます";
							view.noteText.gameObject.SetActive(true);

							// If the deck lacks the required card, both buttons are disabled and
							// the method returns early after refreshing the effect.
							bool execUseCard = GetQuestNeedCardId(deckJson, (int)m_selectStageInfo["need_card_id"]);

							if (!execUseCard)
							{
								view.recieve.charaStoryButton.interactable = false;
								view.recieve.questButton.interactable = false;
								CheckLWFPlayer();
								return;
							}
						}

						view.recieve.charaStoryButton.interactable = true;
						view.recieve.questButton.interactable = true;
					}
				
					CheckLWFPlayer();
				}
				
				break;
			}
		}

		/// <summary>
		/// A character story plays the button4 effect on charaPlayer and hides that player while
		/// the story button is disabled. Other kinds play the button2 effect on normalPlayer
		/// whatever the button state.
		/// </summary>
		private void CheckLWFPlayer()
		{
			if (m_questKind == "character_story")
			{
				view.recieve.charaPlayer.AttachMovie("button4_eft_mc", null).GotoAndPlay(1);

				if (!view.recieve.charaStoryButton.interactable)
				{
					view.recieve.charaPlayer.gameObject.SetActive(false);
				}
				else
				{
					view.recieve.charaPlayer.gameObject.SetActive(true);
				}
			}
			else
			{
				view.recieve.normalPlayer.AttachMovie("button2_eft_mc", null).GotoAndPlay(1);
			}
		}

		// 必要カードの存在チェック
		private bool GetQuestNeedCardId(JsonDictionary deckJson, int cardId)
		{
			JsonCollection cards = (JsonCollection)deckJson["cards"];

			foreach (JsonDictionary card in cards)
			{
				if( cardId == (int)card["card_id"])
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Large boss and DeckSelectOnly have their own start buttons, so this handler ignores
		/// them.
		/// </summary>
		private void OnClickRecieveButton()
		{
			if (m_questKind == "large_boss" || m_questKind == "DeckSelectOnly")
			{
				return;
			}

			// Disabling both buttons and engine input first blocks a second click while the start
			// or shop flow is underway.
			view.recieve.questButton.interactable = false;
			view.recieve.charaStoryButton.interactable = false;
			engine.interactable = false;	// 入力禁止中にUIイベントが来てしまうので、早めのタイミングで切る

			Models.UserResource resource = engine.user.resource;

			// Example: with 30 food and a stage needing 50, the food shop popup opens instead of
			// the battle. Its callback re-enables both buttons so the player can try again.
			if ((int)resource.food < (int)m_selectStageInfo["need_resource"]["food"])
			{
				//リソースの確認
				engine.interactable = true;
				ResourceFoodShopAction.Args args = new ResourceFoodShopAction.Args(m_foodLineup, m_selectStageInfo);
				this.dispatcher.AddPopupAction<ResourceFoodShopAction>(args, null, delegate(ActionResult r)
				                                                       {
					view.recieve.questButton.interactable = true;
					view.recieve.charaStoryButton.interactable = true;
				}, true);
			}
			else
			{
				// The current selection is saved as the last-used deck before the battle
				// parameters are built.
				int deckNumber = view.deckSelector.currentDeckNumber;

				DI.Container.Get<UserSettingsService>(null).selectDeckNumber = deckNumber;

				// Deserializing "{}" gives an empty dictionary that the following lines fill in.
				JsonDictionary param = (JsonDictionary)Json.Deserialize("{}");

				param.AddObject("quest_kind",m_questKind);

				if(m_questKind == "character_story")
				{
					string voiceName = "v014";
					if (m_voices [(string)m_selectStageInfo ["card_id"]].collection.Where (i => (string)i == "v032").FirstOrDefault () != null && m_voice_select == 1) {
						voiceName = "v032";
					}
					DI.Container.Get<SoundService> (null).Voice.Play ((int)m_selectStageInfo ["card_id"], voiceName, true);

					// For a character story, the chapter id sent is the stage's card_id.
					param.AddObject("chapter_id", m_selectStageInfo["card_id"]);
					param.AddObject("stage_id", m_selectStageInfo["stage_id"]);
				}
				else
				{
					// The first key found wins: chapter_id, then special_quest_id, then
					// labyrinth_id. A labyrinth always gets stage 1, and if none of the keys
					// exists no chapter or stage is added.
					if (m_selectStageInfo.ContainsKey("chapter_id"))
					{
						param.AddObject("chapter_id", m_selectStageInfo["chapter_id"]);
						param.AddObject("stage_id", m_selectStageInfo["stage_id"]);
					}
					else if (m_selectStageInfo.ContainsKey("special_quest_id"))
					{
						param.AddObject("chapter_id", m_selectStageInfo["special_quest_id"]);
						param.AddObject("stage_id", m_selectStageInfo["stage_id"]);
					}
					else if (m_selectStageInfo.ContainsKey("labyrinth_id"))
					{
						param.AddObject("chapter_id", m_selectStageInfo["labyrinth_id"]);
						param.AddObject("stage_id", 1);
					}

					JsonDictionary DeckInfo = (JsonDictionary)(view.deckSelector.GetDeckJson(deckNumber));
					JsonCollection cards = (JsonCollection)DeckInfo["cards"];
					// The departure voice belongs to the first card flagged as leader in the
					// chosen deck.
					JsonDictionary ldr_param = cards.Where (i => (bool)i.dictionary ["leader"]).FirstOrDefault ().dictionary;

					string voiceName = "v014";
					if (m_voices [(string)ldr_param ["card_id"]].collection.Where (i => (string)i == "v032").FirstOrDefault () != null && m_voice_select == 1) {
						voiceName = "v032";
					}
					DI.Container.Get<SoundService> (null).Voice.Play ((int)ldr_param ["card_id"], voiceName, true);
				}

				param.AddObject("deck_index",deckNumber);
				param.AddObject("quest_name",m_selectStageInfo["quest_name"]);
				param.AddObject("deck",view.deckSelector.GetDeckJson(deckNumber));
				// The value reflects the state the skip on/off handlers last set.
				param.AddObject("skip",view.skipButtons.canSkip);
				// Optional stage entries fall back: assumed_resource to null, is_cut_resource to
				// false, and prize_resource to null when there is no "prize".
				param.AddObject("assumed_resource",m_selectStageInfo.ContainsKey("need_resource") == true ? m_selectStageInfo["need_resource"] : null);
				param.AddObject("is_cut_resource",m_selectStageInfo.ContainsKey("is_cut_resource") && (bool)m_selectStageInfo["is_cut_resource"]);
				param.AddObject("prize_resource", m_selectStageInfo.ContainsKey("prize") ? m_selectStageInfo["prize"].dictionary["resource"] : null);

				if(m_selectStageInfo.ContainsKey("rule"))
				{
					param["rule"] = m_selectStageInfo["rule"];
				}

				// Resets the special voice flags and saves the settings before the battle action
				// takes over.
				InitializeSpecialVoice();

				engine.dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(param));
				// Input is restored only after MoveAction has been called.
				engine.interactable = true;
			}
		}

		// スペシャルボイスを一回聞けるようにする
		private void InitializeSpecialVoice()
		{
			// Each listed key has its play flag reset to false, so each of those special voices
			// can be heard once again.
			List<string> specialVoiceKeys = new List<string>()
			{
				"10239001",	// 1023 武沢辛（俺の芝居は手だ）
				"10449001",	// 1044 北野義国（ウホッ！）
				"10639001",	// 1063 魔犬
				"10749001", // 1074 嶺岸梅
				"10850006", // 1085 日坂陣一 女優
				"10850007", // 1085 日坂陣一 アドルフ
				"10340008", // 1034 まだよ
				"10650005", // 1065 ウィリアム・H・キャットウッド三世 リザレクション
				"10850009_1", // 1085 日坂陣一 かけっこ
				"10850009_2", // 1085 日坂陣一 かけっこ 02
				"10740008_1", // 1074 嶺岸梅 はちゃめちゃ20年代
				"10740008_2", // 1074 嶺岸梅 はちゃめちゃ20年代 02
				"10140010", // 1014 横須賀美矛 西部剣豪アリゲート
				"10350006_1", // 1035 吉永愛 悪魔の一族っぽい
				"10350006_2", // 1035 吉永愛 悪魔の一族っぽい 02
				"10550006_1", // 1055 中空知美央 海賊愛愛
				"10550006_2", // 1055 中空知美央 海賊愛愛 02
				"10840009", // 1084 藤原照 彼女はきっと
			};

			foreach (string s in specialVoiceKeys)
			{
				engine.userSettings.setIsPlaySpecialVoice(s,false);
			}

			SaveUserSettings();
		}

		/// <summary>
		/// Shipment and DeckSelectOnly neither record a mode nor call Save. Main, special and
		/// labyrinth are all stored as "quest", and any other kind is stored as it is, for example
		/// "large_boss".
		/// </summary>
		private void SaveUserSettings()
		{
			if (m_questKind == "shipment" || m_questKind == "DeckSelectOnly")
			{
				return;
			}

			string saveString;

			if (m_questKind == "main" || m_questKind == "special" || m_questKind == "labyrinth")
			{
				saveString = "quest";
			}
			else
			{
				saveString = m_questKind;
			}

			engine.userSettings.lastQuestMode = saveString;
			engine.userSettings.Save();
		}

		/// <summary>
		/// Has no food check. It saves the chosen deck, plays the leader's voice, and passes the
		/// deck number as a long to the large boss battle.
		/// </summary>
		private void OnClickLargeBossEnterButton()
		{
			int deckNumber = view.deckSelector.currentDeckNumber;

			DI.Container.Get<UserSettingsService>(null).selectDeckNumber = deckNumber;

			JsonDictionary DeckInfo = (JsonDictionary)(view.deckSelector.GetDeckJson(deckNumber));
			JsonCollection cards = (JsonCollection)DeckInfo["cards"];
			JsonDictionary ldr_param = cards.Where (i => (bool)i.dictionary ["leader"]).FirstOrDefault ().dictionary;

			string voiceName = "v014";
			if (m_voices [(string)ldr_param ["card_id"]].collection.Where (i => (string)i == "v032").FirstOrDefault () != null && m_voice_select == 1) {
				voiceName = "v032";
			}
			DI.Container.Get<SoundService> (null).Voice.Play ((int)ldr_param ["card_id"], voiceName, true);

			InitializeSpecialVoice();

			LargeBossBattleAction.Args args = new LargeBossBattleAction.Args(m_bossID, (long)deckNumber, m_itemIDs);
			this.dispatcher.MoveAction<LargeBossBattleAction>(args);
		}

		private void OnClickCloseButton()
		{
			// Cancelling a deck-only pick restores the deck that was selected when the popup
			// opened and reports that deck as the result.
			if (m_questKind == "DeckSelectOnly")
			{
				int deckNumber = m_DefaultSelectedDeckIndex;
				DI.Container.Get<UserSettingsService>(null).selectDeckNumber = deckNumber;
				RemoveSelf(new DeckSelectResult(deckNumber));
			}
			else
			{
				RemoveSelf(new Result(true));
			}
		}

		/// <summary>
		/// Saves the current selection and returns it as the result.
		/// </summary>
		private void OnClickDeckSelectOnlyButton()
		{
			int deckNumber = view.deckSelector.currentDeckNumber;

			DI.Container.Get<UserSettingsService>(null).selectDeckNumber = deckNumber;

			RemoveSelf(new DeckSelectResult(deckNumber));
		}

		/// <summary>
		/// Pressing the visible "on" button turns skipping off and swaps in the "off" button, and
		/// OnClickOffSkipButton does the reverse. So only one of the pair is shown at a time, and
		/// canSkip matches the saved setting.
		/// </summary>
		private void OnClickOnSkipButton()
		{
			DI.Container.Get<UserSettingsService>(null).characterStoryScenarioSkip = false;
			view.skipButtons.canSkip = false;
			view.skipButtons.onSkipButton.gameObject.SetActive(false);
			view.skipButtons.offSkipButton.gameObject.SetActive(true);
		}

		private void OnClickOffSkipButton()
		{
			DI.Container.Get<UserSettingsService>(null).characterStoryScenarioSkip = true;
			view.skipButtons.canSkip = true;
			view.skipButtons.onSkipButton.gameObject.SetActive(true);
			view.skipButtons.offSkipButton.gameObject.SetActive(false);
		}

		//スキルセットボタン押下時
		private void OnClickSetSkillButton()
		{
			// The popup needs an RPC first, so it runs as a coroutine.
			StartCoroutine(PopupSkillSet());
		}

		//スキルセットのポップアップを出す
		private IEnumerator PopupSkillSet()
		{
			// Shows a loading modal and fetches the office building data. It then opens the office
			// popup in "skill" mode, and the callback passed to AddPopupAction closes the loading
			// modal.
			var modalService = DI.Container.Get<ModalService>(null);
			modalService.OpenLoading(null);
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait (Commands.Territory.GetBuilding("office"), response);
			var skillFlg = true;
			dispatcher.AddPopupAction<OfficeBuildingAction>(new OfficeBuildingAction.Args(response.result.dictionary, "skill", skillFlg), a => { modalService.CloseLoading(false); });
		}
	}
}
