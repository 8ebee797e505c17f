/*
 * Controls the large boss battle screen. OnViewLoad either restores or enters a battle over RPC,
 * preloads effect assets and player skills, wires view events, initializes the engine and waits
 * for queued resources. The view hooks then activate the engine and call Restore or Play. Methods
 * whose names match the engine's dispatched event names update power, tactics and deck selection
 * and handle giving up. Deck changes pause the engine between rounds, and giving up or finishing
 * calls the server before moving to the gate or result screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Battle;
using Brirezo.Battle.Extensions;
using Brirezo.Views.Battle;
using Brirezo.Helpers;
using Brirezo.Components.Battle;
using Brirezo.Extensions;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Battle.Commands;

using Brirezo.Models;


namespace Brirezo.Views
{
	public class LargeBossBattleAction : Brirezo.Core.Action<LargeBossBattleView>
	{
		/// <summary>
		/// One constructor only marks a restore; the other starts a new battle with boss id, deck
		/// and items. Fields not set by the chosen constructor keep their defaults.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly bool isRestore;
			public readonly long largeBossId;
			public readonly long deckIndex;
			public readonly long[] itemIds;

			public Args(bool isRestore)
			{
				this.isRestore = isRestore;
			}

			public Args(long largeBossId, long deckIndex, long[] itemIds)
			{
				this.largeBossId = largeBossId;
				this.deckIndex = deckIndex;
				this.itemIds = itemIds;
			}
		}

		private LargeBossBattleEngine m_battleEngine;
		/// <summary>
		/// Non-null only after a restore; OnViewMoved uses it to choose Restore over Play.
		/// </summary>
		private JsonDictionary m_restoreJson;

		public LargeBossBattleEngine battleEngine
		{
			get
			{
				if (m_battleEngine != null) return m_battleEngine;
				return m_battleEngine = FindObjectOfType<LargeBossBattleEngine>();
			}
		}

		public BattleResourceLoader resources
		{
			get
			{
				return battleEngine.resources;
			}
		}

		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var args = eventData.args as LargeBossBattleAction.Args;
			// RPC準備
			var response = engine.rpc.ObtainResponse();

			if (args.isRestore)
			{
				yield return engine.rpc.CallWait(Commands.LargeBoss.Restore(), response);
				m_restoreJson = (JsonDictionary)response.result;
			}
			else
			{
				// 開始
				yield return engine.rpc.CallWait(Commands.LargeBoss.Enter(args.largeBossId, args.deckIndex, args.itemIds), response);
			}

			// On restore this is the same result already kept in m_restoreJson.
			var battleJson = (JsonDictionary)response.result;

			// ロード済みのアセットは破棄していく
			// Android で CPK が読み込み途中で強制終了されメモリリークするのを回避
			resources.Cleanup();


			//カードスキル演出用のエフェクトをDLする
			yield return StartCoroutine(loadVisualEffectAsset());


			// プレイヤースキル取得
			yield return engine.rpc.CallWait(Brirezo.Commands.PlayerSkill.GetLargeBoss(), response);
			var playerSkillsJson = (JsonCollection)response.result;

			// --------------------
			// 画面系
			//
			view.battleMenu.Initialize( playerSkillsJson );

			// イベント
			view.battleMenu.ClickPlayerSkillButtonEvent += OnClickPlayerSkillButton;
			// The decide and cancel handlers work together: cancel resumes the engine, and decide
			// invokes the skill.
			view.battleMenu.DecidePlayerSkillEvent += OnDecidePlayerSkill;
			view.battleMenu.CancelPlayerSkillEvent += OnCancelPlayerSkill;

			view.giveupButton.ClickEvent += OnClickGiveupButton;

			view.fastforwardButton.ChangeValueEvent += OnChangeFastforwardButton;

			view.changeDeckButton.OnClickAsObservable().Subscribe(_ => OnClickChangeDeckButton());
			view.decideDeckButton.OnClickAsObservable().Subscribe(_ => OnClickDecideDeckButton());
			view.deckSelector.ChangeEvent += OnDeckSelectorChange;

			// バトルシーンのセットアップ
			battleEngine.Initialize( battleJson, (int)args.deckIndex );
			battleEngine.WinEvent += OnWin;
			battleEngine.LoseEvent += OnLose;
			battleEngine.FinishEvent += OnBattleFinish;


			// GetInt returns 0 for a missing key, so fast mode is off until it has been turned on
			// once.
			var fast = PlayerPrefs.GetInt("isLargeBossBattleFastMode");
			if (fast==0)
			{
				view.fastforwardButton.on = false;
			}
			else
			{
				view.fastforwardButton.on = true;
			}


			// リソース取得
			var units = battleEngine.unitManager.GetAll();

			Array.ForEach(units, i => {
				resources.AddLoadUri(i.model, i.side, "idle");
			});

			// The deck selector stays hidden until a deck change or a loss with a usable deck.
			view.deckSelectorGroup.gameObject.SetActive(false);



			var sao = battleEngine.screenOverlay.image.color;
			// The overlay is made opaque, so the scene stays hidden until the engine fades it out
			// at round start.
			battleEngine.screenOverlay.image.color = new Color(sao.r, sao.g, sao.b, 1f);

			resources.AddLoadUri("Shared/Skills/", false);

			//カードスキルの演出リソースを事前読み込み
			resources.AddSkillDomain("skill_all_50", false);
			resources.AddSkillDomain("skill_all_other", false);
			resources.AddSkillDomain("406010", false);

			// Loads everything queued above, including the unit models and skill domains.
			yield return resources.LoadWait(); // ローディング開始

			yield break;
		}

		public System.Collections.IEnumerator loadVisualEffectAsset()
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasVisualEffect/VisualEffects/");
			req.Request();

			while (req.isDone == false) yield return null;
		}
			
		void OnViewAdd()
		{
			// Runs before OnViewMoved, so units are idling before Play or Restore.
			battleEngine.Activate();
		}
		void OnViewMoved()
		{
			if (m_restoreJson != null)
				battleEngine.Restore(m_restoreJson);
			else
				battleEngine.Play();
		}

		void OnViewRemove()
		{
			// Fast mode changes the global time scale, so it is reset when leaving the screen.
			Time.timeScale = 1;
			resources.UnloadAllBattleSounds();

			engine.spriteCache.RemoveAll();
		}

		void OnWin(System.Action onComplete)
		{
			view.giveupButton.Disable();

			battleEngine.ShowPresident();
			Rules.PlayWinVoice(battleEngine, battleEngine.unitManager.GetAll());
			resources.LoadAndPlaySound("_30890100");

			view.winEffect.PlayOnce(1, onComplete);

			// The special-voice flag for each listed voice model is cleared after a win and the
			// settings are saved.
			List<string> FIND_VOICE = new List<string>(){ "10239001", "10749001" };
			foreach (var voiceModel in FIND_VOICE)
			{
				engine.userSettings.setIsPlaySpecialVoice(voiceModel, false );
			}

			engine.userSettings.Save();
		}

		void OnLose(System.Action<JsonObject> onRetry)
		{
			view.giveupButton.Disable();

			resources.LoadAndPlaySound("_30730100");
			// After the lose effect, the battle ends through the server give-up call.
			view.loseEffect.PlayOnce(1, () => { Giveup(); });
		}

		void OnBattleFinish(JsonDictionary resultJson, System.Action onComplete = null)
		{
			Finish();
		}

		void OnClickGiveupButton()
		{
			var questType = BattleGiveupPopupAction.QuestType.LARGEBOSS;
			// The popup opens only once the command manager has paused. Cancelling resumes it,
			// while giving up goes through the server.
			battleEngine.battleCommandManager.LazyPause(() => {
				dispatcher.AddPopupAction<BattleGiveupPopupAction>(new BattleGiveupPopupAction.Args(battleEngine.prizeBoxes, questType), (_action) => {
					var giveup = dispatcher.GetAction<BattleGiveupPopupAction>();
					giveup.GiveUpEvent += () => { dispatcher.RemoveAction<BattleGiveupPopupAction>(); Giveup(); };
					giveup.CancelEvent += () => { dispatcher.RemoveAction<BattleGiveupPopupAction>(); view.giveupButton.Reset(); battleEngine.battleCommandManager.Resume(); };
				});
			});
		}

		void OnChangeFastforwardButton(bool on)
		{
			// Speeds up the whole game to 1.5x and stores the choice for the next battle.
			Time.timeScale = on? 1.5f: 1;

			if (on)
			{
				PlayerPrefs.SetInt("isLargeBossBattleFastMode",1);
			}
			else
			{
				PlayerPrefs.SetInt("isLargeBossBattleFastMode",0);
			}
		}

		void OnClickChangeDeckButton()
		{
			// The button stays disabled until a deck is decided. The engine pauses at the end of
			// the current round, and only then are decks fetched and shown.
			view.changeDeckButton.interactable = false;

			battleEngine.PauseRound(() =>
				{
					engine.rpc.Call(Commands.LargeBoss.GetDecks(), (result) =>
						{
							ShowDeckSelector((JsonCollection)result, battleEngine.currentDeckNumber);
						});
				});
		}

		void OnClickDecideDeckButton()
		{
			view.deckSelectorGroup.gameObject.SetActive(false);
			view.changeDeckButton.interactable = true;

			// The selected deck starts the next round and is kept for later rounds.
			battleEngine.ResumeRound(view.deckSelector.currentDeckNumber);
		}

		void OnDeckSelectorChange(int deckNumber)
		{
			var json = (JsonCollection)view.deckSelector.GetDeckJson(deckNumber);
			// Deciding is allowed only when the deck has any unit with now_life above 0, the same
			// rule the engine uses after a loss.
			view.decideDeckButton.interactable = json.Find(unit => ((int)unit["now_life"]) > 0) != null;
		}

		// バトルシーン関係
		void OnBattleShowDeckSelector(Hashtable args)
		{
			var decksJson = args["decks"] as JsonCollection;
			ShowDeckSelector(decksJson, battleEngine.currentDeckNumber);
		}

		void OnBattleGiveup()
		{
			engine.rpc.Call(Commands.LargeBoss.GiveUp(), (result) =>
			{
				engine.sound.Bgm.Stop();
				resources.LoadAndPlaySound("_30730200");
				view.giveupEffect.PlayModal(() =>
				{
					// After the give-up effect, the screen moves to the gate.
					dispatcher.MoveAction<LargeBossGateAction> (null);
				});
			});
		}

		void OnBattleUpdatePower(Hashtable args)
		{
			view.powerGauge.SetValue(args);
		}

		void OnBattleChangeTactics(Hashtable args)
		{
			var deckUnits = args["cards"] as JsonCollection;
			ChangeTactics(deckUnits);
		}

		void OnClickPlayerSkillButton()
		{
			battleEngine.resources.LoadAndPlaySound("_26010101");
			// The engine is paused before the skill list opens, and OnCancelPlayerSkill resumes
			// it.
			battleEngine.LazyPause(() =>
				{
					view.battleMenu.OpenPlayerSkillList();
				});
		}

		void OnDecidePlayerSkill(Brirezo.Models.PlayerSkill playerSkill)
		{
			// With cost 30 and power 20, the popup shows and no skill fires.
			if (playerSkill.cost > battleEngine.playerPower)
			{
				ShowLackPlayerPowerPopup();
				return;
			}

			// スキル無効
			view.battleMenu.DisableAllSkill();
			// リストを閉じる
			view.battleMenu.ClosePlayerSkillList();

			// スキル発動
			battleEngine.InvokeLargeBossPlayerSkill(playerSkill);
			view.giveupButton.Reset();
		}

		void OnCancelPlayerSkill()
		{
			view.battleMenu.ClosePlayerSkillList();
			battleEngine.Resume();
		}

		// バトル終了
		void Finish()
		{
			engine.rpc.Call(Commands.LargeBoss.Finish(), (result) =>
			{
				dispatcher.MoveAction<LargeBossResultAction>(new LargeBossResultAction.Args((JsonDictionary)result));
			});
		}

		// 諦めて終了
		void Giveup()
		{
			OnBattleGiveup();
		}

		void ShowLackPlayerPowerPopup()
		{

			dispatcher.AddPopupAction<BattlePlayerPowerPopupAction>(null, (_action) =>
				{
					var action = dispatcher.GetAction<BattlePlayerPowerPopupAction>();
					action.ChangeTitle();

					action.CancelEvent += () => { dispatcher.RemoveAction<BattlePlayerPowerPopupAction>(); };
					// Buying leaves the popup open; recovery closes it and applies the server's
					// new vitality.
					action.BuyEvent += () => { Or.DI.Container.Get<MagicShopService>().ShowPopup(); };
					action.RecoveryEvent  += () =>
					{
						dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
						engine.rpc.Call(Commands.LargeBoss.RecoverVitality(), (result) =>
							{
								battleEngine.UpdatePlayerPower(result);
							});
					};
				});

		}

		void ShowDeckSelector(JsonCollection decks, int deckIndex)
		{
			view.deckSelectorGroup.gameObject.SetActive(true);
			view.deckSelector.SetData(decks, true);
			view.deckSelector.Select(deckIndex);
		}




		void ChangeTactics(JsonCollection deckUnits)
		{
			// Tactics text comes from the leader on the "right" side, with boss stages using the
			// boss policy text.
			var player = (JsonDictionary)deckUnits.Find(i => (string)i["side"] == "right" && (bool)i["leader"]);
			if (battleEngine.isBoss)
			{
				view.tacticsText.text = CardHelper.GetBossPolicy(player);
			}
			else
			{
				view.tacticsText.text = CardHelper.GetPolicy(player);
			}
		}
	}
}
