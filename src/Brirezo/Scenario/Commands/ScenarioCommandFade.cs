/*
 * Fades the screen overlay in or out over a frame count, with black or white. The "hide" type
 * first hides the right-side units and the president. The chat is hidden, and the command finishes
 * in the fade callback.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	public class ScenarioCommandFade : Command {
		private readonly string m_fadeType;
		private readonly UnityEngine.Color m_color = UnityEngine.Color.black;

		public ScenarioCommandFade(JsonDictionary raw) : base(raw) {
			m_breakType = BREAKTYPE_AUTO;
			// 12 frames is the default; at 30 per second that gives a 0.4-second fade.
			m_frameMax = !raw.ContainsKey("fade") ? 12 : (int)raw["fade"];
			m_fadeType = !raw.ContainsKey("fade_type") ? string.Empty : (string)raw["fade_type"];

			if (raw.ContainsKey("color")) {
				var name = raw["color"].ToString();

				// Only "white" changes the colour; any other name keeps black.
				switch (name) {
					case "white":
						m_color = UnityEngine.Color.white;
						break;
				}
			}
		}

		protected override void OnInitialize() {
			if (m_fadeType == "hide") {
				var unitManager = engine.unitManager;
				System.Array.ForEach(unitManager.GetAll("right"), i => i.visible = false);
				unitManager.president.visible = false;
			}
			engine.chat.Hide();
			// Toggles the overlay: any visible alpha fades to 0, and a clear overlay fades to 1.
			var value = (engine.screenOverlay.a > 0f) ? 0 : 1f;
			engine.screenOverlay.FadeTo(value, m_frameMax / 30f, m_color, () => {
				Finish();
			});
		}
	}
}
