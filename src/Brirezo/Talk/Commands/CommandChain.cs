/*
 * Runs its commands in sequence with overlap. A pending command becomes active when the current
 * one reports isTriggered, and earlier active commands keep updating until they finish.
 * LoadActiveCommand moves the next pending command into the active list, updates it once, and
 * recurses while each newcomer triggers at once. With nothing pending the chain triggers itself,
 * and it finishes once the active list has drained.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Talk.Core;
using Brirezo.Talk.Extensions;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class CommandChain : Command
    {
        private Command m_activeCommand;

        private List<Command> m_commands = new List<Command>();
        private List<Command> m_activeCommands = new List<Command>();

        public CommandChain(JsonDictionary raw) : base(raw)
        {
        }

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

            // Once the queue is empty the last active command stays triggered, so each later
            // update re-enters LoadActiveCommand, which finishes the chain when the active list
            // drains.
            if (m_activeCommand.isTriggered) LoadActiveCommand();
        }

        public void Entry(Command command)
        {
            m_commands.Add(command);
        }

        public Command Find(Predicate<Command> match)
        {
            return Command.Find(m_activeCommands, match);
        }

        private void LoadActiveCommand()
        {
            // An empty chain finishes during OnInitialize, so Update returns before OnUpdate and
            // m_activeCommand is never read while null.
            if (m_commands.Count == 0)
            {
                Trigger();

                // The chain counts as done when its last loaded command is done.
                if (m_activeCommand != null && m_activeCommand.isDone) Done();
                if (m_activeCommands.Count == 0) Finish();
                return;
            }

            var command = m_commands.Shift();
            m_activeCommand = command;
            m_activeCommands.Add(command);
            // One immediate update lets a break type none command trigger on its first tick and
            // pull in the next one at once.
            command.Update();

            if (command.isTriggered) LoadActiveCommand();
        }
    }
}
