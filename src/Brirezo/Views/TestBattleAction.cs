/*
 * Draws a debug menu with immediate-mode GUI that jumps into battle flows and popups. Once added
 * to its view, it asks the server whether a quest is in progress. If one is, it offers a resume
 * button instead of lists; if not, it loads the main chapters, and each chapter tap loads that
 * chapter's stages. Resuming or picking a stage packs quest settings into JSON and moves to
 * BattleBootstrapAction. Popup buttons hide the menu through m_showDebug, and each popup's
 * handlers remove the popup and show the menu again.
 */
using System;
using UnityEngine;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Battle.Extensions;

namespace Brirezo.Views
{
	public class TestBattleAction : Brirezo.Core.Action<TestBattleView>
	{
		/** 表示するかどうか */
		bool m_showDebug;
		/// <summary>
		/// Set when the server reports an unfinished quest.
		/// </summary>
		bool m_isComeback;
		/// <summary>
		/// Chapter whose stages were last requested; sent along with the chosen stage.
		/// </summary>
		int m_chapterId;
		/** メインクエストのチャプター一覧 */
		JsonCollection m_chapters;
		/** ステージ一覧 */
		JsonCollection m_stages;

		/// <summary>
		/// Toggled in the menu and sent as the skip value when a stage starts.
		/// </summary>
		bool m_isSkip;

		/* Viewのキー */
		enum TestViewKeys {
			/// <summary>
			/// Declaration order sets the button order in the column, top to bottom.
			/// </summary>
			Giveup,
			Lose,
			LoseShortage,
			Continue,
			PlayerPower,
			Deck,
			Battlefield,
			LargeBoss
		}

		/* Viewに追加された後の処理 */
		//==================================================
		void OnViewAdd() {
			// m_showDebug stays false until a reply arrives, so OnGUI draws nothing meanwhile; in
			// the no-quest branch it is set only after m_chapters is filled.
			engine.rpc.Call(Commands.Quest.HasQuest(), (result) => {
				if((bool)result) {
					// チャプターとステージの表示はやめる
					m_isComeback = true;
					m_showDebug = true;
				} else {
					engine.rpc.Call(Commands.Quest.MainChapters(10, 0), (chapters) => {
						m_chapters = (JsonCollection)chapters;
						m_showDebug = true;
					});
				}
			});
		}

		void OnGUI() {
			if(m_showDebug == false) { return; }
			// x counts columns 200 wide, and each button is 50 tall; for example, the third column
			// (x = 2) starts at 400.
			int x = 0;
			m_isSkip = GUI.Toggle(new Rect(200 * x, 0, 200, 50), m_isSkip, "skip");

			x++;
			if(GUI.Button(new Rect(200 * x, 0, 200, 50), "largeBoss")) {
				OnClickLargeBossButton();
			}
			
			x++;
			Array array = Enum.GetValues(typeof(TestViewKeys));
			for(int i = 0; i < array.Length; i++) {
				string name = Enum.GetName(typeof(TestViewKeys), array.GetValue(i));
				// Every enum value gets a button in the same column, including LargeBoss, which
				// opens no popup.
				if(GUI.Button(new Rect(200 * x, 50 * i, 200, 50), name)) {
					OnClickPopupButton((TestViewKeys)array.GetValue(i));
				}
			}
			
			// With a quest in progress, the early return keeps the chapter and stage columns from
			// ever being drawn.
			if(m_isComeback) {
				x++;
				if(GUI.Button(new Rect(200 * x, 0, 200, 50), "comeBack")) {
					OnClickComebackButton();
				}
				return;
			}
			
			x++;
			for(int i = 0; i < m_chapters.Count; i++) {
				JsonDictionary chapter = (JsonDictionary)m_chapters[i];
				if(GUI.Button(new Rect(200 * x, 50 * i, 200, 50), (string)chapter["chapter_name"])) {
					OnClickChapterButton((int)chapter["chapter_id"]);
				}
			}

			// Stages show up only after a chapter tap has loaded them.
			if(m_stages == null) { return; }

			x++;
			for(int i = 0; i < m_stages.Count; i++) {
				JsonDictionary stage = (JsonDictionary)m_stages[i];
				if(GUI.Button(new Rect(200 * x, 50 * i, 200, 50), (string)stage["quest_name"])) {
					OnClickStageButton(m_chapterId, (int)stage["stage_id"]);
				}
			}
		}

		/** ポップアップ系のボタンが押されたとき */
		void OnClickPopupButton(TestViewKeys key) {
			// The menu is hidden while a popup or other screen is up, and the popup handlers set
			// it back to true.
			m_showDebug = false;

			switch(key) {
			case TestViewKeys.Giveup: ShowGiveupPopup(); break;
			case TestViewKeys.Lose: ShowLosePopup(false); break;
			case TestViewKeys.LoseShortage: ShowLosePopup(true); break;
			case TestViewKeys.Continue: ShowContinuePopup(); break;
			case TestViewKeys.PlayerPower: ShowPlayerPowerPopup(); break;
			case TestViewKeys.Deck: dispatcher.MoveAction<DeckAction>(null); break;
			case TestViewKeys.Battlefield: dispatcher.MoveAction<BattlefieldMapAction>(new BattlefieldMapAction.Args(1, 1, 0)); break;
			// Turns the menu straight back on, since it was hidden above.
			case TestViewKeys.LargeBoss: m_showDebug = true; break;
			}
		}

		void OnClickComebackButton() {
			engine.rpc.Call(Commands.Quest.GetQuest(), (dataInfo) => {
				// Chapter, stage and quest name come from the quest object, and the deck index and
				// full deck come from the deck object.
				JsonDictionary questData = (JsonDictionary)dataInfo["quest"];
				JsonDictionary deckData = (JsonDictionary)dataInfo["deck"];
				// Unlike a stage start, this sends an empty quest_kind, the whole deck and restart
				// true.
				var data = new System.Collections.Hashtable {
					{ "quest_kind", string.Empty },
					{ "chapter_id", questData["chapter_id"] },
					{ "stage_id", questData["stage_id"] },
					{ "deck_index", deckData["deck_index"] },
					{ "quest_name", questData["quest_name"] },
					{ "deck", deckData },
					{ "restart", true }
				}.ToJson();
				dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(data));
			});
		}

		/** チャプター選択をした時 */
		void OnClickChapterButton(int chapterId) {
			m_chapterId = chapterId;
			// m_chapterId changes at once, but m_stages is replaced only when the reply arrives,
			// so the previous stages stay listed until then.
			engine.rpc.Call(Commands.Quest.MainStages(chapterId), (stages) => {
				m_stages = (JsonCollection)stages;
			});
		}

		/** ステージを選択したとき */
		void OnClickStageButton(int chapterId, int stageId) {
			// Starts a main quest with deck index 0 and the skip toggle's current value.
			var data = new System.Collections.Hashtable {
				{ "quest_kind", "main" },
				{ "chapter_id", chapterId },
				{ "stage_id", stageId },
				{ "deck_index", 0 },
				{ "quest_name", "hogehoge" },
				{ "skip", m_isSkip }
			}.ToJson();
			dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(data));
		}

		void OnClickLargeBossButton() {
		}


		/* ポップアップ系を表示 */
		//==================================================
		/** ギブアップのポップアップを表示する */
		void ShowGiveupPopup()
		{
			var prizeBoxes = new Brirezo.Models.PrizeBoxes ();
			dispatcher.AddPopupAction<BattleGiveupPopupAction>(
				new BattleGiveupPopupAction.Args(prizeBoxes, BattleGiveupPopupAction.QuestType.QUEST, null),
				(_) => {
					// Give up and cancel share one handler, which removes the popup and shows the
					// menu again.
					System.Action giveup = () => { dispatcher.RemoveAction<BattleGiveupPopupAction>(); m_showDebug = true; };
					// Handlers are attached inside the callback passed to AddPopupAction, where
					// GetAction fetches the popup.
					BattleGiveupPopupAction action = dispatcher.GetAction<BattleGiveupPopupAction>();
					action.GiveUpEvent += giveup;
					action.CancelEvent += giveup;
					
				}, null, true, null);
		}

		void ShowLosePopup(bool shortage) {
		dispatcher.AddPopupAction<BattleLosePopupAction>(null, (_) => {
				// Give up, buy and recovery all run the same close handler.
				System.Action lose = () => { dispatcher.RemoveAction<BattleLosePopupAction>(); m_showDebug = true; };
				BattleLosePopupAction action = dispatcher.GetAction<BattleLosePopupAction>();
				action.GiveupEvent += lose;
				action.BuyEvent += lose;
				action.RecoveryEvent += lose;
			}, null, true,
			null);
		}

		void ShowContinuePopup() {
			dispatcher.AddPopupAction<BattleContinuePopupAction>(null, (_) => {
				// Only cancel is hooked, so it is the only way back to the menu.
				System.Action c = () => { dispatcher.RemoveAction<BattleContinuePopupAction>(); m_showDebug = true; };
				BattleContinuePopupAction action = dispatcher.GetAction<BattleContinuePopupAction>();
				action.CancelEvent += c;
			}, null, true,
			null);
		}

		void ShowPlayerPowerPopup() {
			dispatcher.AddPopupAction<BattlePlayerPowerPopupAction>(null, (_) => {
				// As with the continue popup, cancel removes the popup and shows the menu again.
				System.Action c = () => { dispatcher.RemoveAction<BattlePlayerPowerPopupAction>(); m_showDebug = true; };
				BattlePlayerPowerPopupAction action = dispatcher.GetAction<BattlePlayerPowerPopupAction>();
				action.CancelEvent += c;
			}, null, true,
			null);
		}
	}
}
