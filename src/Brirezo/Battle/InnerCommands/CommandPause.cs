/*
 * Runs the optional interrupt callback when started; its own code never calls Finish.
 */
using System;

namespace Brirezo.Battle.InnerCommands
{
	public class CommandPause : Core.Command
	{
		private readonly System.Action m_onInterrupt;

		public CommandPause(Action onInterrupt = null) : base()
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
