/*
 * Asks the engine to clear the quest with an empty callback; no Finish call is made here.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandFinish : Command {
		public ScenarioCommandFinish(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			engine.QuestClear(() => {
			});
		}
	}
}
