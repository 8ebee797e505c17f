/*
 * Runs all entered commands side by side. The set triggers and marks itself done once every child
 * has triggered. It finishes once every child has finished and been disposed. With no children, it
 * does all three on its first update.
 */
using System.Collections.Generic;
using Or.Serialization;

namespace Brirezo.Scenario.Commands
{
    public class CommandSet : Core.Command
    {
        private List<Core.Command> m_activeCommands = new List<Core.Command>();

        public CommandSet(JsonDictionary raw) : base(raw) { }

        protected override void OnDispose()
        {
            m_activeCommands.Clear();
            m_activeCommands = null;
        }

        protected override void OnInitialize()
        {
            m_activeCommands.ForEach(command => command.Update());
        }

        protected override void OnUpdate()
        {
            // Counts children that have not yet triggered. Finished children count as triggered
            // because Finish sets that flag too.
            var remain = m_activeCommands.Count;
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

                if (m_activeCommands.Count == 0)
                {
                    Finish();
                }
            }
        }

        protected override void OnCompleteFrame()
        {
            // For manual break type, the set only triggers when its frames run out; it still waits
            // for its children before finishing.
            Trigger();
        }

        public void Entry(Core.Command command)
        {
            m_activeCommands.Add(command);
        }

        public Core.Command Find(System.Predicate<Core.Command> match)
        {
            return Core.Command.Find(m_activeCommands, match);
        }
    }
}
