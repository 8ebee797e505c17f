/*
 * Does nothing but finish as soon as it is initialized.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandEnter : Command {
		public ScenarioCommandEnter(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			Finish();
		}
	}
}
