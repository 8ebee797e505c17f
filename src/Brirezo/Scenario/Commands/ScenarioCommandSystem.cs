/*
 * Signals a tutorial checkpoint on initialize, then stays unfinished until Resume is called.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.DI;
	using Or.Serialization;
	using Brirezo.Services;

	public class ScenarioCommandSystem : Command {
		public ScenarioCommandSystem(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			Container.Get<TutorialService>(null).OnCheckPoint();
		}

		public void Resume() {
			Finish();
		}
	}
}
