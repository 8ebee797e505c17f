/*
 * Shows or hides the fairy according to the command's visible flag and finishes at once.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandFairy : Command
	{
		private readonly bool m_visible;

		public QuestCommandFairy(JsonDictionary raw)
			: base(raw)
		{
			m_visible = (bool)raw["visible"];
		}

		protected override void OnInitialize()
		{
			Command.engine.fairy.visible = m_visible;
			Finish();
		}
	}
}
