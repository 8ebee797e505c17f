/*
 * Plays an emotion effect over each listed slot on one side and finishes at once. Slots with no
 * unit are skipped.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;
	using UnityEngine;

	public class ScenarioCommandEmotion : Command {
		private readonly string m_emotionName;
		private readonly string m_side;
		private readonly JsonCollection m_slots;

		public ScenarioCommandEmotion(JsonDictionary raw) : base(raw) {
			m_emotionName = (string)raw["emotion_name"];
			m_side = (string)raw["side"];
			m_slots = (JsonCollection)raw["slots"];
			// Trigger is called in the constructor, before OnInitialize has run.
			Trigger();
		}

		protected override void OnInitialize() {
			m_slots.ForEach(slot => {
				if (engine.unitManager.Contains(m_side, (int)slot)) {
					GetEffect((int)slot).PlayOnce();
				}
			});
			Finish();
		}

		private Effect GetEffect(int slot) {
			// The side and slot are turned into a grid cell and then a screen position, so each
			// effect sits over its unit.
			Vector3 grid = Brirezo.Components.BattleGridLayout.SlotToGrid(m_side, slot);
			Vector2 position = Brirezo.Components.BattleGridLayout.GridToPosition(grid);
			return EffectFactory.CreateEmotion(engine, "emotion_" + m_emotionName, position);
		}
	}
}
