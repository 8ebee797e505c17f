/*
 * Sets the fairy's visibility from the required "visible" flag and finishes immediately.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandFairy : Command {
		private readonly bool m_visible;
		public ScenarioCommandFairy(JsonDictionary raw) : base(raw) {
			m_visible = (bool)raw["visible"];
		}

		protected override void OnInitialize() {
			engine.fairy.visible = m_visible;
			Finish();
		}
	}
}
