/*
 * Shows the unit whose id is given by the scenario's "to" field, then finishes in the same
 * initialize step.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class CommandShow : Command {
		private int m_to = -1;

		public CommandShow(JsonDictionary raw) : base(raw) {
			m_to = (int)raw["to"];
		}
		
		protected override void OnInitialize() {
			var target = engine.unitManager.Get(m_to);
			target.visible = true;
			
			Finish();
		}
	}
}
