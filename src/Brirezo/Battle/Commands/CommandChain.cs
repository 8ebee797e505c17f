/*
 * Command that runs child commands in order but lets them overlap: each child starts as soon as
 * the previous one reports isTriggered, and every started child keeps updating until it finishes.
 * Children are added with Entry before initialization and taken from the front of m_commands. When
 * the queue is empty the chain triggers itself, marks itself done if the last started child is
 * done, and finishes once no started child is still running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandChain : Core.Command {
        private List<Core.Command> m_commands = new List<Core.Command>();
        private List<Core.Command> m_activeCommands = new List<Core.Command>();
        /// <summary>
        /// The most recently started child; its isTriggered flag decides when the next queued child
        /// starts.
        /// </summary>
        private Core.Command m_activeCommand;

        public CommandChain(Or.Serialization.JsonDictionary raw) : base(raw) {}

        protected override void OnDispose() {
            m_commands.Clear();
            m_commands = null;
            m_activeCommands.Clear();
            m_activeCommands = null;
            m_activeCommand = null;
        }

        protected override void OnInitialize() {
            LoadActiveCommand();
        }

        protected override void OnUpdate() {
            // A jump started by this chain's first command has already disposed the chain (it
            // replaces the quest's commands), so there is nothing left to update.
            if (m_activeCommands == null) return;
            // Finished children are disposed and dropped in the same pass that updates them.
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

        public void Entry(Core.Command command) {
            m_commands.Add(command);
        }

        public Core.Command Find(Predicate<Core.Command> match) {
            return Core.Command.Find(m_activeCommands, match);
        }

        private void LoadActiveCommand() {
            // After the queue empties, every update where the last child is triggered comes back
            // here, so the chain finishes on the first such update after its remaining children
            // have been removed.
            if (m_commands.Count == 0) {
                Trigger();
                if (m_activeCommand != null && m_activeCommand.isDone) {
                    Done();
                }
                if (m_activeCommands.Count == 0) {
                    Finish();
                }
                return;
            }
            var cmd = m_commands.Shift();
            m_activeCommand = cmd;
            m_activeCommands.Add(cmd);
            // The child is updated once right away, so a child that triggers on its first update
            // lets the next one start in the same frame, recursing through the queue.
            cmd.Update();
            if (cmd.isTriggered) {
                LoadActiveCommand();
            }
        }
    }
}
