/*
 * Runs the optional callback on its first update and otherwise does nothing. It never triggers or
 * finishes itself, so it holds up a chain until outside code calls Finish.
 */
namespace Brirezo.Scenario.InnerCommands
{
    /// <summary>
    /// 流れを一時停止するスクリプト
    /// </summary>
    public class CommandPause : Core.Command
    {
        private readonly System.Action m_onInterrupt;

        public CommandPause(System.Action onInterrupt = null)
        {
            m_onInterrupt = onInterrupt;
        }

        protected override void OnInitialize()
        {
            if (m_onInterrupt != null)
            {
                m_onInterrupt();
            }
        }
    }
}
