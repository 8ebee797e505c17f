/*
 * Holds the running scenario commands and updates them once per Update call. Each command is
 * updated, and commands that report they are finished are disposed and removed in the same pass.
 * OnFinish runs whenever the list is empty after a pass, and OnDispose runs after Dispose clears
 * the list; subclasses override both hooks.
 */
using UnityEngine;
using Brirezo.Scenario.Core;
using System.Collections.Generic;
using System;

namespace Brirezo.Scenario
{
    public class CommandManager
    {
        private ScenarioEngine m_engine;
        private List<Command> m_commands = new List<Command>();

        /* properties */
        public ScenarioEngine engine { get { return m_engine ?? (m_engine = UnityEngine.Object.FindObjectOfType<ScenarioEngine>()); } }
        public bool isFinish { get { return m_commands.Count == 0; } }

        /* methods */
        public void Dispose()
        {
            Clear();
            // After Dispose the list is null, so Entry, Update and Find must not be called again.
            m_commands = null;
            OnDispose();
        }

        public void Entry(Command command)
        {
            m_commands.Add(command);
        }

        public void Update()
        {
            // Each command is updated first, then checked; a command that finishes during this
            // Update is disposed at once.
            m_commands.RemoveAll((Command i) => {
                i.Update();
                if (i.isFinished) {
                    i.Dispose();
                    return true;
                }
                return false;
            });
            // This also fires on every later Update while no command has been entered.
            if (m_commands.Count == 0) OnFinish();
        }

        public void Clear()
        {
            // Every command is disposed and then removed.
            m_commands.RemoveAll((Command command) => {
                command.Dispose();
                return true;
            });
        }

        public Command Find(Predicate<Command> match)
        {
            return Command.Find(m_commands, match);
        }

        /* protected */
        protected virtual void OnDispose() { }
        protected virtual void OnFinish() { }
    }
}
