/*
 * Shakes the battle canvas by four times the scenario "value" on X and Y for m_frameMax frames at
 * 30 per second, then finishes at once.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;
	using UnityEngine;

	public class ScenarioCommandQuake : Command {
		private readonly float m_rangeX;
		private readonly float m_rangeY;

		public ScenarioCommandQuake(JsonDictionary raw) : base(raw) {
			// A value of 3 gives a shake range of 12 on each axis.
			m_rangeX = (int)raw["value"] * 4;
			m_rangeY = (int)raw["value"] * 4;
		}

		protected override void OnInitialize() {
			iTween.ShakePosition(engine.battleCanvas.gameObject, new Vector3(m_rangeX, m_rangeY, 0), m_frameMax / 30f);
			Finish();
		}
	}
}
