/*
 * Loads and plays the named sound and finishes at once, without waiting for playback to end.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandSound : Command
	{
		private readonly string m_soundName;

		public QuestCommandSound(JsonDictionary raw)
			: base(raw)
		{
			m_soundName = (string)raw["sound_name"];
		}

		protected override void OnInitialize()
		{
			Command.engine.resources.LoadAndPlaySound(m_soundName);
			Finish();
		}
	}
}
