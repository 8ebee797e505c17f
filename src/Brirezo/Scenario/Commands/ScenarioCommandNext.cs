/*
 * Passes the required "next" number to the engine's Next, then finishes.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandNext : Command {
		private readonly int m_next;

		public ScenarioCommandNext(JsonDictionary raw) : base(raw) {
			m_next = (int)raw["next"];
		}

		protected override void OnInitialize() {
			engine.Next(m_next);
			Finish();
		}
	}
}
