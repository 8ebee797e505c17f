/*
 * Runs one unit's turn as a queue of sub-commands added through Entry, Interrupt and
 * EntryAfterCommand. Sub-commands start from the front of the main queue. Each time the newest one
 * reports isTriggered, the next one starts, so several can play at once. Every running one is
 * updated each frame and disposed when it finishes. The after-commands join the queue only when
 * the main queue is empty and every started command has finished. When nothing is left, the turn
 * triggers, returns its unit to idle once the last command is done, and finishes when no
 * sub-command is still running.
 */
namespace Brirezo.Scenario.Commands {
	using System.Collections.Generic;
	using Brirezo.Battle;
	using Brirezo.Battle.Extensions;
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	/// <summary>
	/// ターン
	/// </summary>
	public class CommandTurn : Command {
		public readonly int charaId;
		public readonly int[] targets;
		public readonly int index;

		private readonly long m_skillId;

		private List<Command> m_commands = new List<Command>();

		private List<Command> m_afterCommands = new List<Command>();

		private List<Command> m_activeCommands = new List<Command>();

		private Command m_activeCommand;

		private BattleUnit m_unit;

		public CommandTurn(JsonDictionary raw) : base(raw) {
			this.charaId = (int)raw["chara"];
			// A missing "index" gives -1, and a missing "targets" leaves targets null. A null
			// targets value also stops a skill from being registered below.
			this.index = raw.ContainsKey("index") ? (int)raw["index"] : -1;
			this.targets = !raw.ContainsKey("targets") ? null : ((JsonCollection)raw["targets"]).ConvertAll<int>(i => {
				return (int)i;
			}).ToArray();

			// A chara id of -1 means no acting unit: m_unit stays null and every unit-related step
			// later skips it.
			if (this.charaId > -1) {
				m_unit = engine.unitManager.Get(this.charaId);

				// The skill domain is registered only when "bad_state" is absent or null. The
				// skill id comes from "skill_id" if present and otherwise from the unit's model.
				// It must also be positive, and targets must be given.
				if (!raw.ContainsKey("bad_state") || raw["bad_state"] == null) {
					var skillId = !raw.ContainsKey("skill_id") ? m_unit.model.skillId : (long)raw["skill_id"];
					if (skillId > 0 && this.targets != null) {
						m_skillId = skillId;
						engine.resources.AddSkillDomain(skillId.ToString(), m_unit.side == "left");
					}
				}
			}
		}

		public bool isDeathAnimation {
			get;
			set;
		}

		protected override void OnDispose() {
			m_commands.Clear();
			m_commands = null;

			m_afterCommands.Clear();
			m_afterCommands = null;

			m_activeCommands.Clear();
			m_activeCommands = null;

			m_activeCommand = null;
			m_unit = null;
		}

		protected override void OnInitialize() {
			// Moves the acting unit back in depth for the turn; ReturnIdle reverts this through
			// ResetOffset.
			if (m_unit != null) m_unit.offset = new UnityEngine.Vector3(0, 0, -0.5f);

			LoadActiveCommand();
		}

		protected override void OnUpdate() {
			// Each active command is updated, and any that finished this frame is disposed and
			// dropped in the same pass.
			m_activeCommands.RemoveAll(i => {
				i.Update();
				if (i.isFinished) {
					i.Dispose();
					return true;
				}
				return false;
			});

			if (m_activeCommand.isTriggered) {
				LoadActiveCommand();
			}
		}

		/// <summary>
		/// コマンドの追加
		/// </summary>
		public void Entry(Command command) {
			m_commands.Add(command);
		}

		/// <summary>
		/// 最後のコマンドを追加（複数の場合は手動で管理）
		/// </summary>
		public void EntryAfterCommand(Command command) {
			m_afterCommands.Add(command);
		}

		/// <summary>
		/// Inserting at the front makes this command start before every command already queued.
		/// </summary>
		public void Interrupt(Command command) {
			m_commands.Insert(0, command);
		}

		private void LoadActiveCommand() {
			if (isLoadableNextCommand() == false) {
				return;
			}

			var command = m_commands.Shift();
			m_activeCommand = command;
			m_activeCommands.Add(command);
			// The command is updated once at load time, so one that triggers on its first frame
			// lets the next one start in the same frame through the recursion below.
			command.Update();
			if (command.isTriggered) {
				LoadActiveCommand();
			}
		}

		private bool isLoadableNextCommand() {
			if (m_commands.Count > 0) {
				return true;
			}

			// After-commands are held back until the active list is empty. They then move into the
			// main queue together, which keeps them after everything already played.
			if (m_afterCommands.Count > 0) {
				if (m_activeCommands.Count == 0) {
					m_commands.AddRange(m_afterCommands);
					m_afterCommands.Clear();
					return true;
				}
				return false;
			}

			Trigger();

			// クリアを待たずに戻す対策
			if (m_activeCommand != null && m_activeCommand.isDone) {
				ReturnIdle();
			}

			// 最終のコマンドないならば
			if (m_activeCommands.Count == 0) {
				Finish();
			}

			return false;
		}

		/// <summary>
		/// Only a live unit that is not already idle gets its offset reset and its idle motion
		/// replayed.
		/// </summary>
		private void ReturnIdle() {
			if (m_unit != null && !m_unit.isDeath && m_unit.currentMotion != "idle") {
				m_unit.ResetOffset();
				m_unit.PlayMotion("idle", 0);
			}
		}
	}
}
