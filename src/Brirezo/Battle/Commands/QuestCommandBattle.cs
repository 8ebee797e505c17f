/*
 * Runs one battle inside a quest script as a command that stays active until the battle is
 * settled. OnInitialize either resumes from saved restore data or requests a new battle, then asks
 * for a round. OnStartRound builds and plays that round's turns. OnUpdate calls a delegate that
 * idles during playback and, once the engine's battle commands are done, requests the round
 * result. That result leads to a win, a loss, a continue prompt or the next round, and only the
 * win path reaches Finish.
 */
using System;
using Brirezo;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Command = Brirezo.Battle.Core.Command;
using Brirezo.Battle.Helpers;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Views;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandBattle : Brirezo.Battle.Core.Command
	{
		private readonly int m_index;

		private readonly JsonCollection m_stopTurns;

		private readonly bool m_usablePlayerSkill;

		/// <summary>
		/// Handler that runs each frame, switched between OnStateIdle and OnStateRun; OnUpdate does
		/// nothing else.
		/// </summary>
		private System.Action m_stateFunc;

		private int m_round;

		/// <summary>
		/// With the flag below, this makes the transmigration and rule effects play on the first
		/// round this command starts and never again, even after a loss retry.
		/// </summary>
		private bool m_showedTransmigrationEffect;

		private bool m_showedRuleEffect;

		public QuestCommandBattle(JsonDictionary raw, int index)
			: base(raw)
		{
			m_index = index;
			m_stopTurns = (JsonCollection)raw["stop_turns"];
			m_usablePlayerSkill = (bool)raw["player_skill"];
		}

		protected override void OnInitialize()
		{
			m_stateFunc = OnStateIdle;
			Command.engine.chat.Hide();
			if (Command.engine.restoreJson != null)
			{
				JsonDictionary restoreJson = Command.engine.restoreJson;
				bool isBattle = restoreJson.ContainsKey("is_battle") && (bool)restoreJson["is_battle"];
				bool isLose = restoreJson.ContainsKey("lose") && (bool)restoreJson["lose"];
				// A saved mid-battle state skips the battle request: a saved loss goes back into
				// the loss flow, otherwise a round is requested directly.
				if (isBattle)
				{
					if (isLose)
					{
						OnLose();
					}
					else
					{
						QuestAmf.startRoundAmf(delegate(JsonObject result)
						{
							OnLoadSpecialVoice();
							Command.engine.HidePresident();
							Command.engine.unitManager.ShowEnemyNames();
							OnStartRound(result);
						});
					}
					return;
				}
				// Outside a battle, a positive current base value without a loss counts as already
				// won; any other restore data falls through and starts a new battle.
				if ((int)restoreJson["base"]["current"] > 0 && !isLose)
				{
					OnWin();
					return;
				}
			}
			QuestAmf.battleAmf(m_index, delegate
			{
				QuestAmf.startRoundAmf(delegate(JsonObject result)
				{
					OnLoadSpecialVoice();
					Command.engine.HidePresident();
					Command.engine.unitManager.ShowEnemyNames();
					OnStartRound(result);
				});
			});
		}

		protected override void OnUpdate()
		{
			m_stateFunc();
		}

		protected override void OnFinish()
		{
			Command.engine.FinishBattle();
		}

		private void OnStateIdle()
		{
		}

		private void OnStateRun()
		{
			if (Command.engine.battleCommandManager.isFinish)
			{
				QuestAmf.endRoundAmf(delegate(JsonObject result)
				{
					Command.engine.enablePlayerSkillButton = false;
					if (result["win"] != null)
					{
						bool isWin = (bool)result["win"];
						if (isWin)
						{
							OnWin();
						}
						else
						{
							OnLose();
						}
					}
					else if (m_round > 0 && m_round % 100 == 0)
					{
						OnContinue();
					}
					else
					{
						QuestAmf.startRoundAmf(OnStartRound);
					}
				});
				// Switching to idle right away keeps later frames from requesting the round result
				// again while this request is still pending.
				m_stateFunc = OnStateIdle;
			}
		}

		private void OnStartRound(JsonObject battleInfo)
		{
			m_round = (int)battleInfo["round"];
			if (m_round == 1)
			{
				OnLoadSpecialVoice();
			}
			Command.engine.ShowIndicator();
			Command.engine.giveupButton.Disable();
			Command.engine.enablePlayerSkillButton = m_usablePlayerSkill;
			JsonObject jsonObject = battleInfo["turns"];
			// A round with no turns that is flagged both won and finished is closed and won
			// without building or playing any turns.
			if (jsonObject == null && (bool)battleInfo["win"] && (bool)battleInfo["finished"])
			{
				QuestAmf.endRoundAmf(delegate
				{
					OnWin();
				});
				m_stateFunc = OnStateIdle;
				return;
			}
			Command.engine.BuildBattleCommands((JsonDictionary)jsonObject, m_stopTurns);
			if (!m_showedTransmigrationEffect)
			{
				m_showedTransmigrationEffect = true;
				BattleUnit[] transmigratedUnits = Command.engine.GetTransmigratedUnits(Command.engine.unitManager.GetAll());
				if (transmigratedUnits.Length > 0)
				{
					Command.engine.ShowTransmigrationEffects(transmigratedUnits);
				}
			}
			if (!m_showedRuleEffect)
			{
				m_showedRuleEffect = true;
				BattleUnit[] ruleUnits = Command.engine.GetRuleUnits(Command.engine.unitManager.GetAll());
				if (ruleUnits.Length > 0)
				{
					Command.engine.ShowRuleEffects(ruleUnits);
				}
			}
			// Polling for the end of the battle commands starts only when playback completes and
			// this callback switches the state to OnStateRun.
			Command.engine.PlayRound(m_round, delegate
			{
				Command.engine.giveupButton.Reset();
				m_stateFunc = OnStateRun;
			});
			m_stateFunc = OnStateIdle;
		}

		private void OnWin()
		{
			Command.engine.Win(delegate
			{
				Finish();
			});
		}

		private void OnLose()
		{
			// The engine supplies the retry round's data. Units are reset and the president hidden
			// while the screen is black between two 0.3-second fades, and then the retry round
			// starts.
			Command.engine.Lose(delegate(JsonObject retryBattleInfo)
			{
				Command.engine.screenOverlay.FadeTo(1f, 0.3f, UnityEngine.Color.black, delegate
				{
					Command.engine.unitManager.Reset();
					Command.engine.HidePresident();
					Command.engine.screenOverlay.FadeTo(0f, 0.3f, UnityEngine.Color.black, delegate
					{
						OnStartRound(retryBattleInfo);
					});
				});
			});
		}

		private void OnContinue()
		{
			Dispatcher dispatcher = Container.Get<Dispatcher>();
			dispatcher.AddPopupAction<BattleRoundConfirmPopupAction>(null, delegate(Brirezo.Core.Action action)
			{
				BattleRoundConfirmPopupAction battleRoundConfirmPopupAction = dispatcher.GetAction<BattleRoundConfirmPopupAction>();
				// Cancelling keeps fighting with a new round and withdrawing gives up through the
				// engine; both remove the popup first.
				battleRoundConfirmPopupAction.CancelEvent += delegate
				{
					dispatcher.RemoveAction<BattleRoundConfirmPopupAction>();
					QuestAmf.startRoundAmf(OnStartRound);
				};
				battleRoundConfirmPopupAction.WithdrawalEvent += delegate
				{
					dispatcher.RemoveAction<BattleRoundConfirmPopupAction>();
					Command.engine.OnGiveup();
				};
			});
		}

		private void OnLoadSpecialVoice()
		{
			SpecialVoiceHelper.LoadSpecialVoiceBattle(Command.engine, null, Command.engine.voices, m_round);
		}
	}
}
