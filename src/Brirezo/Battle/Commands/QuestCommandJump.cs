/*
 * Asks the engine to jump to the named label in the quest commands; unlike most commands here, it
 * does not call Finish.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandJump : Command
	{
		private readonly string m_labelName;

		public QuestCommandJump(JsonDictionary raw)
			: base(raw)
		{
			m_labelName = (string)raw["label_name"];
		}

		protected override void OnInitialize()
		{
			Command.engine.JumpQuestCommands(m_labelName);
		}
	}
}
