/*
 * Runs a list of active Command objects: each Update call updates every command, disposes and
 * drops the finished ones, and calls OnFinish if the list is then empty. Subclasses hook OnDispose
 * and OnFinish. QuestCommandManager builds a single root command from a JSON collection. `engine`
 * finds the scene's BattleEngine on first use and caches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Battle.Core;


namespace Brirezo.Battle
{
    public class CommandManager
    {
        private List<Command> m_commands = new List<Command>();
        private BattleEngine m_engine;

        public BattleEngine engine
        {
            get
            {
                if (m_engine != null) return m_engine;
                // The search runs on the first access and again on any later access while no
                // BattleEngine has been found.
                return m_engine = MonoBehaviour.FindObjectOfType<BattleEngine>();
            }
        }

        /// <summary>
        /// True while the list is empty, including before the first Entry.
        /// </summary>
        public bool isFinish { get { return m_commands.Count == 0; } }

        public void Dispose()
        {
            Clear();
            // With the list set to null, Dispose has to be the last call on the manager.
            m_commands = null;
            OnDispose();
        }

        public void Entry(Command command)
        {
            m_commands.Add(command);
        }

        public void Update()
        {
            // Updating inside the RemoveAll predicate lets each command be updated, checked and
            // disposed in one pass, in list order.
            m_commands.RemoveAll(i =>
            {
                i.Update();
                if (i.isFinished)
                {
                    i.Dispose();
                    return true;
                }
                return false;
            });

            if (m_commands.Count == 0)
            {
                // OnFinish runs on every Update that finds the list empty, not just once.
                OnFinish();
            }
        }

        public void Clear()
        {
            m_commands.RemoveAll(command =>
            {
                command.Dispose();
                return true;
            });
        }

        public Command Find(Predicate<Command> match)
        {
            return Command.Find(m_commands, match);
        }

        protected virtual void OnDispose() { }
        protected virtual void OnFinish() { }
    }


    public class QuestCommandManager : CommandManager
    {
        public bool isPlaySpecialVoice10349001;

        public QuestCommandManager()
            : base()
        { }

        public void Build(Or.Serialization.JsonCollection commandsJson)
        {
            var builder = new QuestCommandBuilder();
            // The whole collection becomes one command tree that is registered as a single entry.
            Command command = builder.BuildCommands(commandsJson, 0);
            Entry(command);
        }
    }
}
