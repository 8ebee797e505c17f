/*
 * Runs a multi-round large boss battle. Initialize builds units and shared data from the server's
 * battle JSON, and Activate followed by Play or Restore sets it going. Each round is fetched by
 * RPC, turned into battle commands and advanced from Update. When the command manager finishes,
 * EndRound asks the server for the outcome and then wins, loses, waits for a deck change or starts
 * another round. A win on a non-boss stage loads the next stage through Next, while a boss win
 * hands off to Finish. Power changes, tactics and deck selection reach the view through the
 * dispatcher.
 */
using System;
using System.Collections;
using UnityEngine;
using Or.Serialization;
using Brirezo.Components.Battle;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Battle.Commands;
using Brirezo.Battle.InnerCommands;
using Brirezo.Views.Battle;

namespace Brirezo.Battle
{
	[RequireComponent(typeof(BattleResourceLoader))]
	public class LargeBossBattleEngine : BattleEngine
	{

		private BattleDispatcher m_dispatcher;
		public BattleDispatcher dispatcher
		{
			get
			{
				// The dispatcher is found in the scene once and cached; while none exists, every
				// access searches again.
				return m_dispatcher != null? m_dispatcher: m_dispatcher = FindObjectOfType<BattleDispatcher>();
			}
		}

		public LargeBossBattleUnit largeBossBattleUnitPrefab;
		public LargeBossBattleUnitPart largeBossBattleUnitPartPrefab;

		public LargeBossBattleMenu menu;
		public bool isBoss;
		public JsonCollection slots;
		public LargeBossRound round;

		public int currentDeckNumber { get; private set; }
		public int playerPower { get; private set; }

		/// <summary>
		/// Set on the first round start, so the transmigration effect plays at most once per
		/// engine, across all later rounds and stages.
		/// </summary>
		private bool m_showedTransmigrationEffect;
		private string m_backgroundName;
		/// <summary>
		/// Set by PauseRound and cleared only by ResumeRound; while true, EndRound calls m_onPaused
		/// instead of starting the next round.
		/// </summary>
		private bool m_pauseRound;
		private Action m_onPaused;



		// バトルシーン初期化
		public void Initialize(JsonDictionary battleJson, int deckNumber)
		{
			// Must run before Activate or Play, which use the unit manager, command manager and
			// shared data created here.
			unitManager = new LargeBossUnitManager();

			battleCommandManager = new BattleCommandManager();

			currentDeckNumber = deckNumber;

			shared = new BattleSharedData(battleJson);
			isBoss = (bool)battleJson["is_boss"];
			// "slots" is optional and stays null when the key is absent.
			slots = (JsonCollection)((battleJson.ContainsKey("slots"))? battleJson["slots"]: null);

			// ユニット作成
			unitManager.Create(shared.unitsJson);

			// 戦利品BOX
			prizeBoxesIndicator.Initialize(prizeBoxes);
			// The prize box indicator starts hidden and is only faded in during the win sequence.
			prizeBoxesIndicator.fader.HideImmediate();

			// 背景
			PrepareBackground((string)battleJson["background"]);

			// Uses the dictionary overload, so the battle JSON must carry "vitality".
			UpdatePlayerPower(battleJson);
		}

		protected override void Update()
		{
			// Nothing runs until Activate has been called.
			if (!m_isActivate) return;

			if (resources.existsAsyncLoadInfo)
				StartCoroutine(LoadAsyncResource());


			// Commands advance only while playing, not loading, and after the round intro has set
			// isBattleStarted. EndRound clears that flag first, so a finished manager triggers
			// EndRound only once per round.
			if (m_isPlay && !m_isResourceLoading && isBattleStarted)
			{
				battleCommandManager.Update();

				if (battleCommandManager.isFinish)
				{
					EndRound();
				}
			}
		}

		// 画面を表示する時に呼ばれる
		public override void Activate()
		{
			m_isActivate = true;

			// The background name was stored by PrepareBackground and its image queued for loading
			// there.
			ChangeBackground(m_backgroundName);

			Array.ForEach(unitManager.GetAll(), i => {
				i.PlayMotion("idle");
			});
		}

		// プレイ開始時に呼ばれる
		public override void Play ()
		{
			m_isPlay = true;

			StartBattle();
		}

		public void Restore (JsonDictionary raw)
		{
			m_isPlay = true;

			currentDeckNumber = (int)raw["deck_index"];
			indicator.ShowImmediate(isBoss);

			// Restore picks its path by keys. "lose" true replays the lose flow, and "is_battle"
			// false with "lose" false replays the win flow. When none of "is_battle", "lose" or
			// "drop" is present, it goes straight to Next; anything else restarts the round with
			// the saved deck.
			if (raw.ContainsKey("lose") && (bool)raw["lose"])
			{
				Or.DI.Container.Get<SoundService>().Bgm.Play((string)raw["bgm"]);

				screenOverlay.FadeTo(0f, 0.3f, Color.black, () =>
				{
					OnLose();
				});
			}
			else if (raw.ContainsKey("is_battle") && !(bool)raw["is_battle"] && raw.ContainsKey("lose") && !(bool)raw["lose"])
			{
				Or.DI.Container.Get<SoundService>().Bgm.Play((string)raw["bgm"]);

				screenOverlay.FadeTo(0f, 0.3f, Color.black, () =>
				{
					OnWin(raw);
				});
			}
			else if (!raw.ContainsKey("is_battle") && !raw.ContainsKey("lose") && !raw.ContainsKey("drop"))
			{
				Next(raw);
			}
			else
			{
				StartBattle();
			}
		}

		private void StartBattle()
		{
			// "bgm" is optional in the shared data.
			if (shared.raw.ContainsKey("bgm"))
			{
				Or.DI.Container.Get<SoundService>().Bgm.Play((string)shared.raw["bgm"]);
			}
			StartRound(currentDeckNumber);
		}

		private void StartRound (int deckNumber)
		{
			currentDeckNumber = deckNumber;
			// With "units" in the reply, shared data and units are reloaded, their idle models
			// loaded, and the round starts after the black overlay fades out. Without it, the
			// round starts at once on the existing units.
			Or.DI.Container.Get<RpcService>().Call(LargeBoss.StartRound(deckNumber), result =>
			{
				var raw = (JsonDictionary)result;

				if (raw.ContainsKey("units"))
				{
					// ユニットの入れ替え
					shared = new BattleSharedData(raw);

					unitManager.Reload(shared.unitsJson);
					Array.ForEach(unitManager.GetAll(), i => {
						resources.AddLoadUri(i.model, i.side, "idle");
					});

					// 戦術表示
					dispatcher.Dispatch("OnBattleChangeTactics", new Hashtable {
						{ "cards", shared.unitsJson }
					});

					// リソースロード
					LoadAsyncResource(() =>
					{
						indicator.Show(isBoss);

						Array.ForEach(unitManager.GetAll(), i => {
							i.PlayMotion("idle");
						});

						screenOverlay.FadeTo(0f, 0.3f, Color.black, () =>
						{
							OnStartRound(raw);
						});
					});
				}
				else
				{
					OnStartRound(raw);
				}
			});
		}

		public void LoadAsyncResource(System.Action callback)
		{
			StartCoroutine(LoadAsyncResourceInner(callback));
		}

		public System.Collections.IEnumerator LoadAsyncResourceInner(System.Action callback)
		{
			// While this flag is set, Update does not advance battle commands.
			m_isResourceLoading = true;
			yield return resources.LoadWait();
			m_isResourceLoading = false;

			callback();
		}

		private void OnStartRound(JsonDictionary raw)
		{
			// The server's turns become the command queue that Update runs.
			BuildBattleCommands((JsonDictionary)raw["turns"]);

			if (!m_showedTransmigrationEffect)
			{
				m_showedTransmigrationEffect = true;

				var transmigratedUnits = GetTransmigratedUnits(unitManager.GetAll());
				if (transmigratedUnits.Length > 0)
				{
					ShowTransmigrationEffects(transmigratedUnits);
				}
			}

			// round
			menu.intaractable = true;
			menu.Refresh(isBoss);

			if (isBoss)
			{
				round.gameObject.SetActive(true);
				// The round counter is shown only on the boss stage.
				round.SetRoundCounts(raw["round"].ToString());
			}
			else
			{
				round.gameObject.SetActive(false);
			}

			// isBattleStarted is set only after the round intro finishes, so no commands run
			// during it.
			roundEffect.PlayRound((int)raw["round"], () =>
			{
				isBattleStarted = true;
			});
		}

		private void EndRound ()
		{
			menu.intaractable = false;
			isBattleStarted = false;

			Or.DI.Container.Get<RpcService>().Call(LargeBoss.EndRound(), result =>
			{
				// A "win" value means the battle ended: true wins, false loses. Without it the
				// battle continues unless a pause was requested.
				if (result["win"] != null)
				{
					if ((bool)result["win"])
						OnWin((JsonDictionary)result);
					else
						OnLose();
				}
				else if (m_pauseRound)
				{
					// The paused battle stays idle until ResumeRound starts a round.
					m_onPaused();
				}
				else
				{
					StartRound(currentDeckNumber);
				}
			});
		}

		private void OnLose ()
		{
			Or.DI.Container.Get<RpcService>().Call(LargeBoss.GetDecks(), decksJson =>
				{
					var decks = (JsonCollection)decksJson;
					// A deck counts as usable if any unit has now_life above 0. With any usable
					// deck, the player picks one instead of losing outright.
					if (decks.Find(deck => ((JsonCollection)deck).Find(unit => ((int)unit["now_life"]) > 0) != null) != null)
					{
						dispatcher.Dispatch("OnBattleShowDeckSelector", new Hashtable {
							{"decks", decks}
						});
					}
					else
					{
						Or.DI.Container.Get<SoundService>().Bgm.Stop();

						resources.LoadAndPlaySound("_30730100");
						var fx = EffectFactory.CreateScenarioEffect(this, "result_lose");
						fx.PlayOnce(() =>
						{
							dispatcher.Dispatch("OnBattleGiveup");
						});
					}
				});
		}

		private void OnWin (JsonDictionary resultJson)
		{
			Rules.PlayWinVoice(this, unitManager.GetAll());
			resources.LoadAndPlaySound("_30890100");

			var fx = EffectFactory.CreateScenarioEffect(this, "result_win");
			fx.PlayOnce(() =>
			{
				prizeBoxesIndicator.fader.Show(0.5f);

				// "drop" is optional; its rarity is added to prizeBoxes only after the box effect
				// finishes.
				if (resultJson.ContainsKey("drop") && resultJson["drop"] != null)
				{
					var rarity = (string)resultJson["drop"]["rarity"];

					resources.LoadAndPlaySound("_30710100");
					var fx2 = EffectFactory.CreatePrizeBoxEffect(this, rarity);
					fx2.PlayOnce(() =>
					{
						prizeBoxes.Add(rarity);
						prizeBoxesIndicator.fader.Hide(0.5f);

						Next(resultJson);
					});
				}
				else
				{
					Next(resultJson);
				}
			});
		}

		private void Next (JsonDictionary resultJson)
		{
			// Boss stages end here. Other stages fade to black, fetch the next stage, replace the
			// shared data, boss flag and slots, load the background and start again. Units are
			// swapped later by StartRound when its reply carries "units".
			if (isBoss)
			{
				Finish(resultJson);
			}
			else
			{
				screenOverlay.FadeTo(1f, 0.3f, Color.black, () =>
				{
					Or.DI.Container.Get<RpcService>().Call(LargeBoss.Next(), result =>
					{
						var raw = (JsonDictionary)result;

						shared = new BattleSharedData(raw);

						isBoss = (bool)raw["is_boss"];
						slots = (JsonCollection)((raw.ContainsKey("slots"))? raw["slots"]: null);

						PrepareBackground((string)raw["background"]);

						LoadAsyncResource(() =>
						{
							ChangeBackground(m_backgroundName);
							StartBattle();
						});
					});
				});
			}
		}

		private void PrepareBackground(string backgroundName)
		{
			m_backgroundName = backgroundName;
			// For example, "forest" queues "BattleBg/forest/forest.png".
			resources.AddLoadUri(string.Format("BattleBg/{0}/{0}.png", backgroundName), true);
		}

		/// <summary>
		/// This does not stop the running round; it takes effect at the next EndRound.
		/// </summary>
		public void PauseRound(Action onPaused)
		{
			m_pauseRound = true;
			m_onPaused = onPaused;
		}

		public void ResumeRound(int deckNumber)
		{
			// The chosen deck is stored before the round starts so that later rounds keep using
			// it.
			currentDeckNumber = deckNumber;
			m_pauseRound = false;

			StartRound(deckNumber);
		}

		public void InvokeLargeBossPlayerSkill(Brirezo.Models.PlayerSkill playerSkill)
		{
            // 連打防止
			Or.DI.Container.Get<Brirezo.Core.Engine>().interactable = false;
            // バトルコマンド生成
			var commandChain = new CommandChain((JsonDictionary)Json.Deserialize("{}"));
			// 最初にスキル背景や名前を表示するエフェクト
			commandChain.Entry(new CommandEffect(new Hashtable{
                {"command_type", "effect"},
                {"effect_name", "MC_unitSkill"},
                {"effect_type", "unitSkill"},
                {"sound_name", "_26010201"},
            }.ToJson())
            );

			// Engine input is locked until this command's result arrives, which also refreshes
			// player power. The turn index is read before Clear empties the queue.
			commandChain.Entry(new CommandLargeBossPlayerSkill(playerSkill.playerSkillId, battleCommandManager.currentTurnIndex, (result) =>
				{
					UpdatePlayerPower(result);
                    // 連打防止解除
					Or.DI.Container.Get<Brirezo.Core.Engine>().interactable = true;

				}));

			// Clearing drops any queued commands, so the skill chain is what runs next.
			battleCommandManager.Clear();
			battleCommandManager.Entry(commandChain);
		}

		// プレイヤーのバイタリティを更新
		public void UpdatePlayerPower(JsonObject raw)
		{
			// Dictionary results go to the overload that reads "vitality". Scalars are parsed as
			// text, so a raw value 12 sets playerPower to 12. The event payload key is "value"
			// here and "raw" in the dictionary form.
			if (raw.IsDictionary)
			{
				UpdatePlayerPower(raw.dictionary);
				return;
			}

			playerPower = Int32.Parse(raw.ToString());
			dispatcher.Dispatch("OnBattleUpdatePower", new Hashtable {
				{"value", raw}
			});
		}

		public void UpdatePlayerPower(JsonDictionary raw)
		{
			playerPower = (int)raw["vitality"];
			dispatcher.Dispatch("OnBattleUpdatePower", new Hashtable {
				{"raw", raw}
			});
		}
	}
}
