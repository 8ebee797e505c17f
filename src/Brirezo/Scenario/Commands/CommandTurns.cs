/*
 * Runs a battle's turn commands in order, and lets a tutorial pause them at chosen turn indexes.
 * Each frame it updates the active commands and disposes the finished ones. Only when every active
 * command has triggered does it start the next queued one. Queued pause commands always go first.
 * A queued CommandTurn starts only when its targets and its acting unit are free to move. When the
 * queue is empty, or holds only turns flagged isDeathAnimation, it triggers, and it finishes once
 * no active command remains.
 */
namespace Brirezo.Scenario.Commands {
	using System.Collections.Generic;
	using Brirezo.Battle;
	using Brirezo.Battle.Extensions;
	using Brirezo.Helpers;
	using Brirezo.Scenario.Core;
	using Brirezo.Scenario.InnerCommands;
	using Brirezo.Services;
	using Or.DI;
	using Or.Serialization;

	/// <summary>
	/// ターン（CommandTurn）管理
	/// </summary>
	public class CommandTurns : Command {
		private List<Command> m_commands = new List<Command>();

		private List<Command> m_activeCommands = new List<Command>();

		private List<Command> m_pauseCommands = new List<Command>();

		private Command m_currentCommand;

		private List<int> m_stopTurnIndexes;

		public CommandTurns(JsonDictionary raw, JsonCollection stopTurns = null) : base(raw) {

			// The stop list holds turn indexes at which the tutorial takes a checkpoint and
			// pauses.
			m_stopTurnIndexes = (stopTurns == null) ? null : stopTurns.ConvertAll<int>(i => {
				return (int)i;
			});
		}

		/// <summary>
		/// 現在のターン
		/// </summary>
		public int currentTurn {
			get;
			private set;
		}

		/// <summary>
		/// ターン数
		/// </summary>
		public int turnCount {
			get {
				// Counts only the commands still waiting, so the value drops as turns are loaded
				// and reads 0 after disposal.
				return (m_commands != null) ? m_commands.Count : 0;
			}
		}

		/// <summary>
		/// バトル開始トリガー
		/// </summary>
		public bool isActivateBattle {
			get;
			private set;
		}

		/// <summary>
		/// 停止中
		/// </summary>
		public bool isPause {
			get;
			private set;
		}

		protected override void OnDispose() {
			m_commands.Clear();
			m_commands = null;

			m_activeCommands.Clear();
			m_activeCommands = null;

			m_pauseCommands.Clear();
			m_pauseCommands = null;

			m_currentCommand = null;
		}

		protected override void OnUpdate() {
			// With the tutorial service's already flag set, reaching a listed turn queues a pause
			// and skips this frame's updates. Shift drops the front entry rather than the matched
			// one, so the list is used up in order.
			if (Container.Get<TutorialService>(null).already &&
				m_stopTurnIndexes != null && m_stopTurnIndexes.Count > 0 &&
				m_stopTurnIndexes.FindIndex(i => i == currentTurn) > -1) {
				m_stopTurnIndexes.Shift();
				Container.Get<TutorialService>(null).OnCheckPoint();
				Pause();
				return;
			}

			// remain counts the active commands that have not triggered yet. For example, with two
			// active and one triggered, remain is 1 and nothing new loads.
			var remain = m_activeCommands.Count;
			m_activeCommands.RemoveAll(i => {
				i.Update();

				if (i.isTriggered) {
					remain--;
				}

				if (i.isFinished) {
					i.Dispose();
					return true;
				}
				return false;
			});

			if (remain == 0) {
				LoadActiveCommand();

				// TrueForAll is also true for an empty list. Queued turns that only play a death
				// animation do not hold back Trigger.
				if (m_commands.Count == 0 || m_commands.TrueForAll(i => {
					var command = i as CommandTurn;
					return command != null && command.isDeathAnimation;
				})) {
					Trigger();

					if (m_activeCommands.Count == 0) {
						Finish();
					}
				}
			}
		}

		private void LoadActiveCommand() {
			Command command;
			// A pending pause beats the turn queue and sets isPause until Resume clears it.
			if (m_pauseCommands.Count > 0) {
				isPause = true;
				command = m_pauseCommands.Shift();
			}
			else if (m_commands.Count > 0 && ValidateNextCommand(m_commands[0])) {
				command = m_commands.Shift();
			}
			else {
				return;
			}

			m_currentCommand = command;
			m_activeCommands.Add(command);
			command.Update();
			if (command.isTriggered) {
				LoadActiveCommand();
			}

			// Runs after every load, including each recursive one, so currentTurn ends up as the
			// index of the deepest command loaded.
			ActivateBattledProcessing();
		}

		/// <summary>
		/// 前次の強制クリアに失敗するので手動で監視を行う
		/// </summary>
		private void ActivateBattledProcessing() {
			var command = m_currentCommand as CommandTurn;

			if (command != null) {
				isActivateBattle = true;
				// A turn without an "index" field sets currentTurn to -1.
				currentTurn = command.index;
			}
		}

		/// <summary>
		/// 次コマンドの妥当性
		/// 対象が生きている
		/// 攻撃者が前のターンならば
		/// </summary>
		private bool ValidateNextCommand(Command nextCommand) {
			var command = nextCommand as CommandTurn;
			if (command == null) {
				return true;
			}
			if (!ValidateTargets(command)) {
				return false;
			}
			if (!ValidateTarget(command)) {
				return false;
			}
			return true;
		}

		private bool ValidateTargets(CommandTurn command) {
			var targets = command.targets;
			if (targets == null) {
				return true;
			}
			// Target ids are used directly as indexes into the array from GetAll. A target blocks
			// the turn while it has a card, is alive and is not idle.
			var units = engine.unitManager.GetAll();
			return !System.Array.Exists(targets, i => {
				var unit = units[i];
				return unit.cardId > 0 && !unit.isDeath && unit.currentMotion != "idle";
			});
		}

		private bool ValidateTarget(CommandTurn command) {
			var charaId = command.charaId;
			var units = engine.unitManager.GetAll();

			// システムの行動は許諾する
			if (charaId == -1) {
				// A system action with chara -1 waits until every live unit that has a card is
				// back to idle.
				return !System.Array.Exists(units, i => i.cardId > 0 && !i.isDeath && i.currentMotion != "idle");
			}

			var currentCommand = m_currentCommand as CommandTurn;
			// A new turn may not start on the side and slot of the unit whose current turn has not
			// finished.
			if (currentCommand != null && currentCommand.charaId > -1) {
				var playUnit = units[currentCommand.charaId];
				var nextUnit = units[charaId];

				// 行動の終わっていないユニットの行動の阻害は認めない
				if (playUnit.side == nextUnit.side && playUnit.slot == nextUnit.slot && !currentCommand.isFinished) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// コマンドの追加
		/// </summary>
		public void Entry(Command command) {
			m_commands.Add(command);
		}

		/// <summary>
		/// 停止コマンド
		/// </summary>
		public void Pause(System.Action onPaused = null) {
			m_pauseCommands.Add(new CommandPause(onPaused));
		}

		public void Resume() {
			isPause = false;
			// This cast throws unless the current command is the pause that LoadActiveCommand
			// started, so Resume is only valid while isPause is set.
			var command = (CommandPause)m_currentCommand;
			command.Finish();
		}

		/// <summary>
		/// 実行待ちも含めて、コマンドリスト内のコマンドをマッチするコマンドを返す
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		public Command Find(System.Predicate<Command> match) {
			// Only m_activeCommands is passed to Command.Find.
			return Command.Find(m_activeCommands, match);
		}
	}
}
