/*
 * Loads and plays the sound named by "sound_name", then finishes without waiting for playback.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandSound : Command {
		private readonly string m_soundName;

		public ScenarioCommandSound(JsonDictionary raw) : base(raw) {
			m_soundName = (string)raw["sound_name"];
		}

		protected override void OnInitialize() {
			engine.resources.LoadAndPlaySound(m_soundName);
			Finish();
		}
	}
}
