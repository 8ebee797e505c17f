/*
 * Runs queued commands one after another. Each command starts when the previous one triggers, and
 * earlier commands keep playing until they finish. Entry fills the queue before the chain first
 * updates. LoadActiveCommand moves the next command into the running list and updates it once, and
 * OnUpdate updates every running command and disposes those that finish. Once the queue is empty,
 * the chain triggers, marks itself done if its last command is done, and finishes when no command
 * is still running.
 */
using System.Collections.Generic;
using Brirezo.Battle.Extensions;
using Or.Serialization;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// コマンドを順に実行するクラス
    /// </summary>
    public class CommandChain : Core.Command
    {
        private Core.Command m_activeCommand;

        private List<Core.Command> m_commands = new List<Core.Command>();

        private List<Core.Command> m_activeCommands = new List<Core.Command>();

        public CommandChain(JsonDictionary raw) : base(raw) { }

        protected override void OnDispose()
        {
            m_commands.Clear();
            m_commands = null;

            m_activeCommands.Clear();
            m_activeCommands = null;
            m_activeCommand = null;
        }

        protected override void OnInitialize()
        {
            LoadActiveCommand();
        }

        protected override void OnUpdate()
        {
            // Finished commands are disposed and dropped here. This is what lets LoadActiveCommand
            // eventually see an empty running list.
            m_activeCommands.RemoveAll(i =>
            {
                i.Update();

                if (i.isFinished)
                {
                    i.Dispose();
                    return true;
                }

                return false;
            });

            if (m_activeCommand.isTriggered)
            {
                LoadActiveCommand();
            }
        }

        /// <summary>
        /// コマンドを詰める
        /// </summary>
        /// <param name="command"></param>
        public void Entry(Core.Command command)
        {
            m_commands.Add(command);
        }

        /// <summary>
        /// コマンドを検索
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public Core.Command Find(System.Predicate<Core.Command> match)
        {
            return Core.Command.Find(m_activeCommands, match);
        }

        /// <summary>
        /// 次のコマンドを有効化
        /// </summary>
        private void LoadActiveCommand()
        {
            // An empty chain reaches this branch from OnInitialize and finishes on its first
            // update.
            if (m_commands.Count == 0)
            {
                Trigger();

                if (m_activeCommand != null && m_activeCommand.isDone)
                {
                    Done();
                }

                if (m_activeCommands.Count == 0)
                {
                    Finish();
                }
            }
            else
            {
                var command = m_commands.Shift();
                m_activeCommand = command;
                m_activeCommands.Add(command);
                command.Update();

                // A command that triggers on its first update, such as one with break type none,
                // pulls in the next command in the same frame.
                if (command.isTriggered)
                {
                    LoadActiveCommand();
                }
            }
        }
    }
}
