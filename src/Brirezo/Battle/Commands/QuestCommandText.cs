/*
 * Plays the message in the chat and finishes only when the engine reports that text playback is
 * done.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandText : Command
	{
		private readonly string m_message;

		public QuestCommandText(JsonDictionary raw)
			: base(raw)
		{
			m_message = (string)raw["text"];
		}

		protected override void OnInitialize()
		{
			Command.engine.chat.PlayText(m_message, delegate
			{
				Finish();
			});
		}
	}
}
