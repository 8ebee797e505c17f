/*
 * Does nothing but finish as soon as it is initialized.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandStart : Command {
		public ScenarioCommandStart(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			Finish();
		}
	}
}
