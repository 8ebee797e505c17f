/*
 * Types the "text" message into the chat and finishes only in the callback once the text has
 * played.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandText : Command {
		private readonly string m_message;

		public ScenarioCommandText(JsonDictionary raw) : base(raw) {
			m_message = (string)raw["text"];
		}

		protected override void OnInitialize() {
			engine.chat.PlayText(m_message, () => {
				Finish();
			});
		}
	}
}
