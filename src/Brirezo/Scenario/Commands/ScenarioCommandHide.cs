/*
 * Hides the units in the listed slots on one side, skipping slots that hold no unit, then
 * finishes.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandHide : Command {
		private readonly JsonCollection m_slots;
		private readonly string m_side;

		public ScenarioCommandHide(JsonDictionary raw) : base(raw) {
			m_slots = (JsonCollection)raw["slots"];
			m_side = (string)raw["side"];
		}

		protected override void OnInitialize() {
			var unitManager = engine.unitManager;
			m_slots.ForEach(slot => {
				if (unitManager.Contains(m_side, (int)slot)) {
					var unit = unitManager.Get(m_side, (int)slot);
					unit.visible = false;
				}
			});
			Finish();
		}
	}
}
