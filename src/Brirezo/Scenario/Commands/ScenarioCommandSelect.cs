/*
 * Disables the log button and shows the choice list from "items"; no Finish call is made here.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;
	using UnityEngine.UI;

	public class ScenarioCommandSelect : Command {
		private readonly JsonObject m_items;

		public ScenarioCommandSelect(JsonDictionary raw) : base(raw) {
			m_items = raw["items"];
		}

		protected override void OnInitialize() {
			engine.chat.logButton.interactable = false;
			engine.ShowChoices((JsonCollection)m_items);
		}
	}
}
