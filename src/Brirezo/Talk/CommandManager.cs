/*
 * Keeps a flat list of running commands and steps them from outside. Each Update ticks every
 * command, disposes and drops those that report isFinished, then calls the OnFinish hook if the
 * list is empty. Entry appends, Clear disposes all, and Find reaches into nested sets and chains
 * through Command.Find.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Brirezo.Talk.Core;

namespace Brirezo.Talk
{
    public class CommandManager
    {
        private TalkEngine m_engine;

        private List<Brirezo.Talk.Core.Command> m_commands = new List<Brirezo.Talk.Core.Command>();

        public TalkEngine engine
        {
            get
            {
                if (!(m_engine != null)) m_engine = UnityEngine.Object.FindObjectOfType<TalkEngine>();
                return m_engine;
            }
        }

        public bool isFinish
        {
            get { return m_commands.Count == 0; }
        }
        
        public void Dispose()
        {
            Clear();

            // After Dispose the list is null, so Entry, Update, Clear or Find must not be called
            // again.
            m_commands = null;
            
            OnDispose();
        }

        public void Entry(Command command)
        {
            m_commands.Add(command);
        }
        
        public void Update()
        {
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

            // OnFinish runs on every Update while the list stays empty, not once.
            if (m_commands.Count == 0)
            {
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

        protected virtual void OnDispose() 
        {
        }

        protected virtual void OnFinish() 
        {
        }
    }
}
