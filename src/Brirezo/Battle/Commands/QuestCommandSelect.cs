/*
 * Disables the scenario skip button and shows the choice list from the command data; it does not
 * call Finish itself.
 */
using UnityEngine.UI;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandSelect : Command
	{
		private readonly JsonObject m_items;

		public QuestCommandSelect(JsonDictionary raw)
			: base(raw)
		{
			m_items = raw["items"];
		}

		protected override void OnInitialize()
		{
			Command.engine.chat.scenarioSkipButton.interactable = false;
			Command.engine.ShowChoices((JsonCollection)m_items);
		}
	}
}
