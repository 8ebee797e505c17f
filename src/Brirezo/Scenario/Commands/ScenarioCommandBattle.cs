/*
 * Plays the death motion on every left-side unit, fades each out over 0.3, and finishes when the
 * first one completes its animation.
 */
namespace Brirezo.Scenario.Commands {
	using System.Linq;
	using Brirezo.Battle;
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandBattle : Command {
		private BattleUnit[] m_units;

		public ScenarioCommandBattle(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			m_units = engine.unitManager.GetAll("left");
			foreach (var unit in m_units) {
				unit.PlayMotion("death", 0);
				unit.FadeOut(0.3f);
			}
			// First throws on an empty array, so at least one left unit must exist. The handler is
			// removed again in OnCompleteAnimation.
			m_units.First().CompleteAnimationEvent += OnCompleteAnimation;
		}

		private void OnCompleteAnimation() {
			m_units.First().CompleteAnimationEvent -= OnCompleteAnimation;

			Finish();
		}
	}
}
