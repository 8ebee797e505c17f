/*
 * Passes the number from the command data to the engine's Next method and then finishes at once.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandNext : Command
	{
		private readonly int m_next;

		public QuestCommandNext(JsonDictionary raw)
			: base(raw)
		{
			m_next = (int)raw["next"];
		}

		protected override void OnInitialize()
		{
			Command.engine.Next(m_next);
			Finish();
		}
	}
}
