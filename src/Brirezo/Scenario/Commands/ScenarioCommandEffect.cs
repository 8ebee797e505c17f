/*
 * Creates the named effect during parsing, plays it once on initialize, and finishes when it
 * reports isFinish.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandEffect : Command {
		private Effect m_effect;

		public ScenarioCommandEffect(JsonDictionary raw) : base(raw) {
			m_effect = EffectFactory.CreateEffect(engine, (string)raw["effect_name"], "root", true, "BattleEffect", (string)raw["blend"]);
		}

		protected override void OnInitialize() {
			m_effect.PlayOnce();
		}

		protected override void OnUpdate() {
			if (m_effect.isFinish) {
				Finish();
			}
		}
	}
}
