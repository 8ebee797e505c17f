/*
 * Waits until m_frameCount reaches m_frameMax; a zero length finishes at construction.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandWait : Command {
		public ScenarioCommandWait(JsonDictionary raw) : base(raw) {
			if (m_frameMax == 0) {
				Finish();
			}
		}

		protected override void OnUpdate() {
			if (m_frameCount >= m_frameMax) {
				Finish();
			}
		}
	}
}
