/*
 * Appends a line break to the chat's current text, shows the result at once without typing it out,
 * and finishes.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandNewline : Command
	{
		public QuestCommandNewline(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Command.engine.chat.PlayTextImmediate(Command.engine.chat.text + "\n");
			Finish();
		}
	}
}
