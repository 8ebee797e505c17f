/*
 * Drives a battle screen. OnViewLoad reads the quest JSON passed in Args and queues unit, skill
 * and effect assets on the BattleResourceLoader. It fetches player-skill slots and the deck over
 * RPC, wires view and BattleEngine events to the handlers here, then waits on the loader.
 * OnViewAdd activates the engine and OnViewMoved starts it. Engine events (win, lose, finish,
 * choices, quest clear, give-up) play effects, then chain popups through the dispatcher or move to
 * another action, calling the engine's onComplete or onRetry callbacks. Battle and talk
 * fast-forward each keep their own time scale, and setTimeScale applies the one that matches
 * whether chat is showing.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Battle;
using Brirezo.Components.Battle;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class BattleAction : Brirezo.Core.Action<BattleView>
	{
		/// <summary>
		/// Carries the quest being played and its JSON. OnBattleFinish also builds one from a
		/// finish result to restart this action for a challenger.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly QuestInfo questInfo;
			public readonly JsonDictionary questJson;

			public Args(QuestInfo questInfo, JsonDictionary questJson)
			{
				this.questInfo = questInfo;
				this.questJson = questJson;
			}
		}

		/// <summary>
		/// Finds the scene's BattleEngine on first access and caches it in m_battleEngine. While
		/// FindObjectOfType finds none, the field stays null and the lookup repeats on the next
		/// access.
		/// </summary>
		public Brirezo.Battle.BattleEngine battleEngine
		{
			get
			{
				if (m_battleEngine != null) return m_battleEngine;
				return m_battleEngine = FindObjectOfType<Brirezo.Battle.BattleEngine>();
			}
		}

		/// <summary>
		/// Uses the same lazy lookup and cache as battleEngine, for the BattleResourceLoader.
		/// </summary>
		public Brirezo.Battle.BattleResourceLoader resources
		{
			get
			{
				if (m_resources != null) return m_resources;
				return m_resources = FindObjectOfType<Brirezo.Battle.BattleResourceLoader>();
			}
		}

		/// <summary>
		/// Runs as a coroutine. The final yield on resources.LoadWait comes after every AddLoadUri
		/// and AddSkillDomain call, so any new asset should be registered before that point.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var tutorialService = Container.Get<TutorialService>();
			// The `as` cast gives null for any other args type, and the next line would then
			// throw, so callers must pass BattleAction.Args.
			m_args = (eventData.args as Args);
			m_questInfo = m_args.questInfo;
			var json = m_args.questJson;

			// 音を読み込んでおく
			if (!tutorialService.already)
			{
				// BGMs are loaded here only when tutorialService.already is false.
				yield return battleEngine.LoadBgms(json);
			}

			// ビジュアルエフェクト読み込み
			yield return StartCoroutine(loadVisualEffectAsset());

			// ユニット
			var units = (JsonCollection)(json.ContainsKey("base") ? json["base"]["units"] : json["units"]);
			// Quest JSON may nest its units under "base". Either way, each unit's "idle" assets
			// are registered for that unit's side.
			foreach (var u in units)
			{
				var unit = new Models.Unit((JsonDictionary)u);
				resources.AddLoadUri(unit, unit.side, "idle");
			}
			resources.AddLoadUriPresidentImages();

			// スキル
			resources.AddLoadUri("Shared/Skills/", false);
			resources.AddSkillDomain("skill_all_43", false);
			resources.AddSkillDomain("skill_all_other", false);

			// プレイヤースキル
			var rpcRes = engine.rpc.ObtainResponse();
			// rpcRes is passed again to the deck request below, so the skill slots are read from
			// it before that call.
			yield return engine.rpc.CallWait(Brirezo.Commands.PlayerSkill.GetQuestSlots(), rpcRes);
			var playerSkillsJson = (JsonCollection)(rpcRes.result);
			view.playerSkillUI.Initialize(playerSkillsJson);
			view.playerSkillUI.ClickPlayerSkillButtonEvent += OnClickPlayerSkillButton;
			view.playerSkillUI.OpendPlayerSkillListEvent += OnOpendPlayerSkillList;
			view.playerSkillUI.DecidePlayerSkillEvent += OnDecidePlayerSkill;
			view.playerSkillUI.CancelPlayerSkillEvent += OnCancelPlayerSkill;

			// GUIにデッキ情報を入れる
			yield return engine.rpc.CallWait(Brirezo.Commands.Deck.Get(m_questInfo.deckIndex), rpcRes);
			var cardsJson = (JsonCollection)(rpcRes.result["cards"]);
			// The leader card is the deck card whose "leader" flag is true, and its policy becomes
			// the tactics text.
			var leaderCard = (JsonDictionary)(cardsJson.Find(i => (bool)i["leader"]));
			view.tacticsText.text = CardHelper.GetPolicy(leaderCard);

			// 各種リスナー設定
			view.giveupButton.ClickEvent += OnClickGiveupButton;
			view.fastforwardButton_Battle.ChangeValueEvent += OnChangeBattleFastforwardButton;
			view.fastforwardButton_Talk.ChangeValueEvent += OnChangeTalkFastforwardButton;
			view.chatUI.ScenarioSkipButtonClickEvent += OnClickScenarioSkipButton;

			// These overlays start hidden at once, with no fade.
			view.indicatorUI.HideImmediate();
			view.playerSkillUI.fader.HideImmediate();
			view.prizeBoxesIndicatorUI.fader.HideImmediate();
			view.chatUI.fader.HideImmediate();

			// Engine events are subscribed right after Initialize. Several handlers receive
			// onComplete or onRetry delegates from the engine and must invoke them to let it
			// continue.
			battleEngine.Initialize(json, m_questInfo);
			battleEngine.WinEvent += OnWin;
			battleEngine.LoseEvent += OnLose;
			battleEngine.FinishEvent += OnBattleFinish;
			battleEngine.ShowChoicesEvent += OnShowChoices;
			battleEngine.QuestClearEvent += OnQuestClear;
			battleEngine.GiveUpEvent += Giveup;

			// ボイス情報を取っておく
			var cardIds = new List<int>();
			// Only cards that have a card_id are sent. The voice request is not yielded on, so
			// battleEngine.voices is assigned whenever the reply arrives, which may be after
			// loading ends.
			var cardDicts = cardsJson.Select(a => (JsonDictionary)a).ToList();
			foreach (var cardDict in cardDicts)
			{
				if (cardDict.ContainsKey("card_id"))
				{
					cardIds.Add((int)cardDict["card_id"]);
				}
			}
			engine.rpc.Call(Brirezo.Commands.CardBook.GetCardsVoices(cardIds.ToArray()), result =>
				{
					battleEngine.voices = result.dictionary;
				}
			);

			// Keeps the overlay's colour but sets its alpha to 1, so the screen starts fully
			// covered.
			var cc = battleEngine.screenOverlay.image.color;
			battleEngine.screenOverlay.image.color = new Color(cc.r, cc.g, cc.b, 1.0f);

			// 速度設定のロード
			LoadFastModeSetting();

			// 素材ロード開始
			yield return resources.LoadWait();
		}

		/// <summary>
		/// Requests the index and the visual-effect bundle, then polls req.isDone once per frame
		/// until the request reports done.
		/// </summary>
		public IEnumerator loadVisualEffectAsset()
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasVisualEffect/VisualEffects/");
			req.Request();
			while (!req.isDone) yield return null;
		}

		/// <summary>
		/// Only activates the engine; play starts in OnViewMoved.
		/// </summary>
		void OnViewAdd()
		{
			battleEngine.Activate();
		}

		/// <summary>
		/// When tutorialService.already is true, the tutorial checkpoint is signalled before play
		/// starts.
		/// </summary>
		void OnViewMoved()
		{
			var tutorialService = Or.DI.Container.Get<TutorialService>();
			if (tutorialService.already) tutorialService.OnCheckPoint();
			battleEngine.Play();
		}

		/// <summary>
		/// Saves the fast-mode settings and puts Time.timeScale back to 1, so fast-forward does not
		/// carry into the next screen. Then it frees battle sounds and cached sprites.
		/// </summary>
		void OnViewRemove()
		{
			// 速度設定のセーブ
			setFastModeSetting();

			Time.timeScale = 1;
			resources.UnloadAllBattleSounds();
			engine.spriteCache.RemoveAll();
		}

		void OnWin(System.Action onComplete)
		{
			// The give-up button is disabled first, so give-up cannot start during the win
			// sequence. onComplete runs when the win effect finishes.
			battleEngine.giveupButton.Disable();
			battleEngine.ShowPresident();
			Rules.PlayWinVoice(battleEngine, battleEngine.unitManager.GetAll());
			resources.LoadAndPlaySound("_30890100");

			view.winEffect.PlayOnce(1, onComplete);

			// 特別ボイスの解除
			var data = new List<string>();
			// The special-voice flag is switched off for these two card ids after every win, and
			// the settings are saved.
			data.Add("10239001");
			data.Add("10749001");
			foreach (var cardId in data)
			{
				engine.userSettings.setIsPlaySpecialVoice(cardId, false);
			}
			engine.userSettings.Save();
		}

		/// <summary>
		/// Challengers are routed to OnChallengerLose. Otherwise, after the lose effect, a battle
		/// with a rule is given up directly. Without a rule, the lose popup is shown, and its
		/// eventual retry sends StartRound and passes the result to onRetry.
		/// </summary>
		void OnLose(System.Action<JsonObject> onRetry)
		{
			if (battleEngine.shared.isChallenger)
			{
				OnChallengerLose();
				return;
			}

			battleEngine.giveupButton.Disable();
			resources.LoadAndPlaySound("_30730100");
			view.loseEffect.PlayOnce(1, delegate () {
				if (battleEngine.shared.hasRule)
				{
					Giveup();
				}
				else
				{
					ShowLosePopup(delegate () {
						engine.rpc.Call(Brirezo.Commands.Quest.StartRound(), result => {
							onRetry((JsonObject)result);
						});
					});
				}
			});
		}

		/// <summary>
		/// Has three exits. In tutorial mode it goes to MypageAction. A result whose is_challenger
		/// is a true primitive plays a warning and reloads BattleAction. Anything else records the
		/// first-prize state and opens BattleResultAction. Each exit calls onComplete before
		/// moving.
		/// </summary>
		void OnBattleFinish(JsonDictionary result, System.Action onComplete)
		{
			// チュートリアルならメニューへ
			var tutorialService = Or.DI.Container.Get<TutorialService>();
			if (tutorialService.already)
			{
				// 一旦暗転させてロード
				onComplete();
				dispatcher.MoveAction<MypageAction>();

				return;
			}

			// 勇気のチャレンジャーは結果の代わりに警告アクションを起動
			if (result.ContainsKey("is_challenger"))
			{
				var isChallenger = result["is_challenger"];
				// IsPrimitive is checked before the bool cast, so a non-primitive value falls
				// through to the normal result path.
				if (isChallenger.IsPrimitive && (bool)isChallenger)
				{
					view.warningEffect.PlayModal(delegate ()
					{
						// 一旦暗転させてロード
						onComplete();

						// The finish result becomes the next battle's questJson, which OnViewLoad
						// reads again.
						dispatcher.MoveAction<BattleAction>(new BattleAction.Args(m_questInfo, result));
					});
					return;
				}
			}

			// バトル終了
			onComplete();
			engine.sound.Bgm.Play("quest_result");

			// クエストの初回報酬を受け取っているかローカルデータに保存しておく
			if (result.ContainsKey("first_prize"))
			{
				// The flag is set per quest mode. "character_story" updates
				// characterStoryFirstAttained and any other mode updates questFirstAttained. It is
				// true when the result has "first_prize" and false otherwise.
				if (engine.userSettings.lastQuestMode == "character_story")
				{
					engine.userSettings.characterStoryFirstAttained = true;
				}
				else
				{
					engine.userSettings.questFirstAttained = true;
				}
			}
			else
			{
				if (engine.userSettings.lastQuestMode == "character_story")
				{
					engine.userSettings.characterStoryFirstAttained = false;
				}
				else
				{
					engine.userSettings.questFirstAttained = false;
				}
			}
			engine.userSettings.Save();

			dispatcher.MoveAction<BattleResultAction>(new BattleResultAction.Args(m_questInfo, result, string.Empty, 0));
		}

		/// <summary>
		/// Adds the choices action and, once it is added, subscribes to its ChoiceEvent. A choice
		/// removes that action and passes the chosen label to the engine's callback.
		/// </summary>
		void OnShowChoices(JsonCollection choicesJson, System.Action<string> callback)
		{
			dispatcher.AddAction<BattleChoicesAction>(new BattleChoicesAction.Args(choicesJson), delegate (Brirezo.Core.Action _)
			{
				var action = dispatcher.GetAction<BattleChoicesAction>();
				action.ChoiceEvent += ((string labelName) => {
					dispatcher.RemoveAction<BattleChoicesAction>();
					callback(labelName);
				});
			});
		}

		void OnQuestClear(System.Action onComplete)
		{
			// Plays two sounds, plus the right-side leader's voice when a leader exists.
			// onComplete is run by the challenger win effect or by the quest clear effect, chosen
			// by shared.isChallenger.
			engine.sound.Bgm.Stop();
			battleEngine.giveupButton.Disable();
			battleEngine.chat.Hide();

			resources.LoadAndPlaySound("_30890100");
			resources.LoadAndPlaySound("_30720100");
			var leader = battleEngine.unitManager.GetLeader("right");
			if (leader != null) resources.LoadAndPlayVoice(leader.cardId, "v011");

			if (battleEngine.shared.isChallenger)
			{
				view.challengerWinEffect.PlayOnce(1, onComplete);
			}
			else
			{
				view.questClearEffect.PlayOnce(1, onComplete);
			}
		}

		// チャレンジャーで負けた時
		void OnChallengerLose()
		{
			// Sends Quest.Finish first. Its result goes to battleEngine.Finish only after the
			// challenger lose effect has played. Both OnLose and Giveup reach this path.
			battleEngine.giveupButton.Disable();
			engine.rpc.Call(Brirezo.Commands.Quest.Finish(), result => {
				engine.sound.Bgm.Stop();
				resources.LoadAndPlaySound("_30730100");
				view.challengerLoseEffect.PlayOnce(1, () => {
					battleEngine.Finish((JsonDictionary)result);
				});;
			});
		}

		/// <summary>
		/// Opens when a player skill costs more vitality than the user has. Cancel closes the
		/// popup. Recovery closes it and sends a RecoverVitality request with no callback. Buy
		/// opens the magic shop popup and leaves this popup open.
		/// </summary>
		void ShowLackPlayerPowerPopup()
		{
			dispatcher.AddPopupAction<BattlePlayerPowerPopupAction>(null, delegate (Brirezo.Core.Action _)
			{
				var action = dispatcher.GetAction<BattlePlayerPowerPopupAction>();
				action.CancelEvent += () =>
				{
					dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
				};
				action.BuyEvent += () =>
				{
					Container.Get<MagicShopService>().ShowPopup();
				};
				action.RecoveryEvent += () =>
				{
					dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
					engine.rpc.Call(Brirezo.Commands.Quest.RecoverVitality(5), null);
				};
			});
		}

		/// <summary>
		/// The popups form a loop. Recovery leads to ShowContinuePopup, and its cancel returns
		/// here. Give-up leads to ShowGiveupPopup, and its cancel also returns here. onRetry is
		/// passed along each path, so it runs only after a Retry request replies.
		/// </summary>
		void ShowLosePopup(System.Action onRetry)
		{
			dispatcher.AddPopupAction<BattleLosePopupAction>(null, delegate (Brirezo.Core.Action _)
			{
				var action = dispatcher.GetAction<BattleLosePopupAction>();
				action.RecoveryEvent += () =>
				{
					dispatcher.RemoveAction<BattleLosePopupAction>();
					ShowContinuePopup(onRetry);
				};
				action.BuyEvent += () =>
				{
					Container.Get<MagicShopService>().ShowPopup();
				};
				action.GiveupEvent += delegate ()
				{
					dispatcher.RemoveAction<BattleLosePopupAction>();
					ShowGiveupPopup(() =>
					{
						ShowLosePopup(onRetry);
					});
				};
			});
		}

		void ShowContinuePopup(System.Action callback)
		{
			dispatcher.AddPopupAction<BattleContinuePopupAction>(null, delegate (Brirezo.Core.Action _)
			{
				var action = dispatcher.GetAction<BattleContinuePopupAction>();
				action.RecoveryEvent += () =>
				{
					dispatcher.RemoveAction<BattleContinuePopupAction>();
					// The Retry result is not used; callback runs once the call returns.
					engine.rpc.Call(Brirezo.Commands.Quest.Retry(2), result => {
						callback();
					});
				};
				action.CancelEvent += () =>
				{
					dispatcher.RemoveAction<BattleContinuePopupAction>();
					ShowLosePopup(callback);
				};
			});
		}

		void ShowGiveupPopup(System.Action callback)
		{
			// Cancel runs callback, which either resumes the battle or reopens the lose popup,
			// depending on the caller. Give-up runs Giveup.
			var questType = (battleEngine.shared.isChallenger ? BattleGiveupPopupAction.QuestType.CHALLENGER : BattleGiveupPopupAction.QuestType.QUEST);
			dispatcher.AddPopupAction<BattleGiveupPopupAction>(
				new BattleGiveupPopupAction.Args(battleEngine.prizeBoxes, questType, battleEngine.questInfo),
				delegate (Brirezo.Core.Action _)
				{
					var action = dispatcher.GetAction<BattleGiveupPopupAction>();
					action.GiveUpEvent += () =>
					{
						dispatcher.RemoveAction<BattleGiveupPopupAction>();
						Giveup();
					};
					action.CancelEvent += () =>
					{
						dispatcher.RemoveAction<BattleGiveupPopupAction>();
						callback();
					};
				}
			);
		}

		void OnClickGiveupButton()
		{
			// Once the battle has started, the popup opens from LazyPause's callback. Before that,
			// the engine is paused at once. In both cases cancel leads to ResumeGiveup, which
			// mirrors this split with Resume or Play.
			if (battleEngine.isBattleStarted)
			{
				battleEngine.LazyPause(() => ShowGiveupPopup(() => ResumeGiveup()));
			}
			else
			{
				battleEngine.Pause();
				ShowGiveupPopup(() => ResumeGiveup());
			}
		}

		void ResumeGiveup()
		{
			view.giveupButton.Reset();
			if (battleEngine.isBattleStarted)
			{
				battleEngine.Resume();
			}
			else
			{
				battleEngine.Play();
			}
		}

		/// <summary>
		/// The give-up effect plays modally. Afterwards engine resources are cleared. Challengers
		/// then go through OnChallengerLose. Other players have questFirstAttained cleared and
		/// saved, send GiveUp, and return to MypageAction when it replies.
		/// </summary>
		void Giveup()
		{
			view.chatUI.fader.Hide(0.5f);
			engine.sound.Bgm.Stop();
			resources.LoadAndPlaySound("_30730200");

			view.giveupEffect.PlayModal(delegate () {
				battleEngine.ClearAllResources();

				if (battleEngine.shared.isChallenger)
				{
					OnChallengerLose();
				}
				else
				{
					engine.userSettings.questFirstAttained = false;
					engine.userSettings.Save();

					engine.rpc.Call(Brirezo.Commands.Quest.GiveUp(), result => {
						dispatcher.MoveAction<MypageAction>();
					});
				}
			});
		}

		void OnChangeAllFastforwardButton(bool on)
		{
			Time.timeScale = !on ? 1.0f : 1.5f;
			battleEngine.chat.autoPlay = on;
		}

		/// <summary>
		/// Battle fast-forward uses a 1.5 scale, but setTimeScale applies it only outside talk
		/// mode. For example, turning it on during chat stores 1.5 while Time.timeScale keeps the
		/// talk scale until chat hides.
		/// </summary>
		void OnChangeBattleFastforwardButton(bool on)
		{
			m_BattleTimeScale = !on ? 1.0f : 1.5f;

			setTimeScale();

			if (on)
			{
				m_BattleFastMode = 1;
			}
			else
			{
				m_BattleFastMode = 0;
			}
			setFastModeSetting();
		}

		void OnChangeTalkFastforwardButton(bool on)
		{
			// While the skip popup is up, the talk button cannot be turned on. If it is on, it is
			// switched off, the talk scale returns to 1 and auto-play stops. Nothing is saved in
			// this branch.
			if (battleEngine.chat.isSkipPop)
			{
				if (view.fastforwardButton_Talk.on)
				{
					view.fastforwardButton_Talk.on = false;
					m_TalkTimeScale = 1.0f;
					battleEngine.chat.autoPlay = false;
				}
			}
			else
			{
				battleEngine.chat.autoPlay = on;
				// Talk fast-forward uses a 2.0 scale, and auto-play follows the button.
				m_TalkTimeScale = !on ? 1.0f : 2.0f;

				setTimeScale();

				if (on)
				{
					m_TalkFastMode = 1;
				}
				else
				{
					m_TalkFastMode = 0;
				}
				setFastModeSetting();
			}
		}

		void OnClickScenarioSkipButton()
		{
			// Only the stored talk scale drops to 1 here; Time.timeScale itself is unchanged until
			// setTimeScale runs.
			m_TalkTimeScale = 1.0f;
			ShowScenarioSkipPopup();
		}

		void ShowScenarioSkipPopup()
		{
			dispatcher.AddPopupAction<BattleScenarioSkipPopupAction>(null, (Brirezo.Core.Action _) => {
				var action = dispatcher.GetAction<BattleScenarioSkipPopupAction>();
				action.SkipEvent += () => {
					dispatcher.RemoveAction<BattleScenarioSkipPopupAction>();
					battleEngine.OnScenarioSkip();
				};
				// Cancel clears isSkipPop and replays the saved talk fast-forward state through
				// OnChangeTalkFastforwardButton. If that state was on, the 2.0 scale and auto-play
				// come back.
				action.CancelEvent += () => {
					// スキップ継続を選んだ場合の処理
					dispatcher.RemoveAction<BattleScenarioSkipPopupAction>();
					view.chatUI.OnCompleteScenarioSkipCancel();
					battleEngine.chat.isSkipPop = false;
					OnChangeTalkFastforwardButton(m_TalkFastMode <= 0 ? false : true);
				};
			});
		}

		/// <summary>
		/// Applies the talk scale while m_isTalkMode is true and the battle scale otherwise.
		/// </summary>
		public void setTimeScale()
		{
			if (m_isTalkMode == false)
			{
				Time.timeScale = m_BattleTimeScale;
			}
			else
			{
				Time.timeScale = m_TalkTimeScale;
			}
		}

		void OnClickPlayerSkillButton()
		{
			battleEngine.resources.LoadAndPlaySound("_26010101");
			var tutorialService = Or.DI.Container.Get<TutorialService>();
			tutorialService.OnClick();
			// With tutorialService.already true, the engine pauses at once and the list opens.
			// Otherwise the list opens from LazyPause's callback.
			if (tutorialService.already)
			{
				battleEngine.Pause();
				view.playerSkillUI.OpenPlayerSkillList();
			}
			else
			{
				battleEngine.LazyPause(() => view.playerSkillUI.OpenPlayerSkillList());
			}
		}

		void OnOpendPlayerSkillList()
		{
			var tutorialService = Or.DI.Container.Get<TutorialService>();
			tutorialService.OnCheckPoint();
		}

		void OnDecidePlayerSkill(PlayerSkill playerSkill)
		{
			var tutorialService = Or.DI.Container.Get<TutorialService>();
			tutorialService.OnClick();
			// When the cost exceeds current vitality, the lack-of-power popup opens and the list
			// stays open. For example, cost 3 with vitality 2 shows the popup, while cost 2 with
			// vitality 2 proceeds.
			if (playerSkill.cost > engine.user.status.vitality)
			{
				ShowLackPlayerPowerPopup();
				return;
			}

			view.playerSkillUI.ClosePlayerSkillList(true);

			battleEngine.InvokePlayerSkill(playerSkill);

			view.giveupButton.Reset();
			// Outside tutorial mode the engine is not restarted here.
			if (tutorialService.already)
			{
				battleEngine.Play();
			}
		}

		void OnCancelPlayerSkill()
		{
			view.playerSkillUI.ClosePlayerSkillList(false);
			// Resumes from the pause taken when the list opened.
			battleEngine.Resume();
		}

		/// <summary>
		/// If a skip popup is still open when chat hides, it is removed and treated as cancelled.
		/// Talk mode then ends, so the battle scale applies.
		/// </summary>
		public void OnChatUIHide()
		{
			// スキップポップアップを表示して非表示していた場合は強制的にキャンセル扱いにする
			if (dispatcher.GetAction<BattleScenarioSkipPopupAction>() != null)
			{
				dispatcher.RemoveAction<BattleScenarioSkipPopupAction>();
				battleEngine.chat.OnCompleteScenarioSkipCancel();
			}
			setTalkModeTimeScale(false);
		}

		public void OnChatUIShow()
		{
			setTalkModeTimeScale(true);
		}

		/// <summary>
		/// Does nothing while m_isAllFastMode is set. Otherwise it switches talk mode and reapplies
		/// the time scale at once.
		/// </summary>
		private void setTalkModeTimeScale(bool _isTalk)
		{
			if (m_isAllFastMode == false)
			{
				m_isTalkMode = _isTalk;
				setTimeScale();
			}
		}

		/// <summary>
		/// Stores both modes as ints under "isBattleFastMode" and "isTalkFastMode". Nothing is
		/// stored while m_isAllFastMode is set.
		/// </summary>
		private void setFastModeSetting()
		{
			if (m_isAllFastMode == false)
			{
				PlayerPrefs.SetInt("isBattleFastMode", m_BattleFastMode);
				PlayerPrefs.SetInt("isTalkFastMode", m_TalkFastMode);
			}
		}

		/// <summary>
		/// In tutorial mode, the saved battle mode is reset to 0 and the method returns before the
		/// talk reset. Otherwise a nonzero saved battle mode replaces m_BattleFastMode and is
		/// mirrored on the button. A saved 0 leaves the field as it was. Talk fast mode then starts
		/// off and its saved value is cleared.
		/// </summary>
		private void LoadFastModeSetting()
		{
			m_isAllFastMode = false;

			var tutorialService = Or.DI.Container.Get<TutorialService>();

			if (tutorialService.already)
			{
				PlayerPrefs.SetInt("isBattleFastMode", 0);
				return;
			}
			else
			{
				var tmp1 = PlayerPrefs.GetInt("isBattleFastMode");
				if (tmp1 != 0) m_BattleFastMode = tmp1;
				if (m_BattleFastMode == 0)
				{
					view.fastforwardButton_Battle.on = false;
				}
				else
				{
					view.fastforwardButton_Battle.on = true;
				}
			}

			PlayerPrefs.SetInt("isTalkFastMode", 0);
			m_TalkFastMode = 0;
			view.fastforwardButton_Talk.on = false;
		}

		Brirezo.Battle.BattleEngine m_battleEngine;
		Brirezo.Battle.BattleResourceLoader m_resources;

		Args m_args;

		QuestInfo m_questInfo;
		/// <summary>
		/// True while chat is shown; it decides which scale setTimeScale applies.
		/// </summary>
		bool m_isTalkMode;
		bool m_isAllFastMode;
		/// <summary>
		/// Battle scale is 1.0, or 1.5 with fast-forward; talk scale is 1.0, or 2.0 with
		/// fast-forward.
		/// </summary>
		private float m_BattleTimeScale = 1.0f;
		private float m_TalkTimeScale = 1.0f;
		/// <summary>
		/// Fast modes hold 0 for off and nonzero for on, matching what is saved to PlayerPrefs.
		/// </summary>
		private int m_TalkFastMode;
		private int m_BattleFastMode;
	}
}
