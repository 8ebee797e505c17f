/*
 * Runs a group of child commands side by side. Each OnUpdate updates every active child, disposes
 * and drops the children that have finished, and counts how many have not triggered. When every
 * remaining child has triggered in that pass, the set triggers and marks itself done. It finishes
 * only once its list is empty. Children are added with Entry and looked up with Find.
 */
using System.Collections.Generic;
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class CommandSet : Command
    {
        List<Command> m_activeCommands = new List<Command>();

        public CommandSet(JsonDictionary raw) : base(raw)
        {
        }

        protected override void OnDispose()
        {
            m_activeCommands.Clear();
            m_activeCommands = null;
        }

        protected override void OnInitialize()
        {
            // Initialization gives each child entered so far one Update before the first OnUpdate.
            m_activeCommands.ForEach(command =>
            {
                command.Update();
            });
        }

        protected override void OnUpdate()
        {
            // remain starts at the child count and drops by one for each child that reports
            // isTriggered. A child that finishes without triggering keeps remain above zero. For
            // example, with three children of which two are triggered, remain ends at 1 and the
            // set does not trigger.
            int remain = m_activeCommands.Count;
            m_activeCommands.RemoveAll(i =>
            {
                i.Update();

                if (i.isTriggered)
                {
                    remain -= 1;
                }

                if (i.isFinished)
                {
                    i.Dispose();

                    return true;
                }

                return false;
            });

            if (remain == 0)
            {
                Trigger();
                Done();

                // Trigger and Done can happen while children are still running, but Finish waits
                // until all of them have been removed.
                if (m_activeCommands.Count == 0)
                {
                    Finish();
                }
            }
        }

        protected override void OnCompleteFrame()
        {
            Trigger();
        }

        public void Entry(Command command)
        {
            m_activeCommands.Add(command);
        }

        public Command Find(System.Predicate<Command> match)
        {
            return Command.Find(m_activeCommands, match);
        }
    }
}
