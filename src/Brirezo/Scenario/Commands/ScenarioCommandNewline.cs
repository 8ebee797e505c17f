/*
 * Appends a line break to the chat text at once, with no typing animation, then finishes.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandNewline : Command {
		public ScenarioCommandNewline(JsonDictionary raw) : base(raw) {
		}

		protected override void OnInitialize() {
			engine.chat.PlayTextImmediate(engine.chat.text + "\n");

			Finish();
		}
	}
}
