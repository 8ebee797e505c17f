/*
 * Preloads a battle background while the scenario is parsed, then switches to it and finishes at
 * once.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandBackground : Command {
		private readonly string m_imageName;
		private readonly JsonCollection m_features;

		public ScenarioCommandBackground(JsonDictionary raw) : base(raw) {
			m_features = raw["features"].collection;
			m_imageName = (string)raw["image_name"];
			// The name fills both placeholders, so "forest" gives "BattleBg/forest/forest.png".
			engine.resources.AddLoadUri(string.Format("BattleBg/{0}/{0}.png", m_imageName), true);
		}

		protected override void OnInitialize() {
			engine.ChangeBackground(m_imageName);
			Finish();
		}
	}
}
