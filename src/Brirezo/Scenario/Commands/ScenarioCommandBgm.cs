/*
 * Starts the BGM named by "bgm_name" through the sound service, then finishes immediately.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Brirezo.Services;
	using Or.DI;
	using Or.Serialization;

	public class ScenarioCommandBgm : Command {
		private readonly string m_bgmName;

		public ScenarioCommandBgm(JsonDictionary raw) : base(raw) {
			m_bgmName = (string)raw["bgm_name"];
		}

		protected override void OnInitialize() {
			Container.Get<SoundService>(null).Bgm.Play(m_bgmName, false, 0, 0);
			Finish();
		}
	}
}
