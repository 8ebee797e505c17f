/*
 * Builds a colour matrix from a scenario list of channel values and applies it to the background,
 * units or chat, as "target" selects. It then finishes immediately.
 */
namespace Brirezo.Scenario.Commands {
	using System;
	using System.Collections.Generic;
	using Brirezo.Scenario.Core;
	using Or.Serialization;
	using UnityEngine;

	public class ScenarioCommandColor : Command {
		private readonly string m_target;

		private readonly Matrix4x4 m_matrix = Matrix4x4.identity;

		private readonly List<int> m_slots = new List<int>();

		public ScenarioCommandColor(JsonDictionary raw) : base(raw) {
			var matrix = (JsonCollection)raw["matrix"];
			var cols = new List<float>();
			// Each value is scaled to 0–1, so 255 becomes 1.0 and 128 becomes about 0.502.
			for (var i = 0; i < matrix.Count; i++) {
				cols.Add((float)matrix[i] / 255f);
			}
			// The list is read in rows of five, so entries 3, 4, 8, 9 and any after 12 are
			// ignored. At least 13 entries are needed.
			m_matrix.m00 = cols[0];
			m_matrix.m01 = cols[1];
			m_matrix.m02 = cols[2];
			m_matrix.m10 = cols[5];
			m_matrix.m11 = cols[6];
			m_matrix.m12 = cols[7];
			m_matrix.m20 = cols[10];
			m_matrix.m21 = cols[11];
			m_matrix.m22 = cols[12];
			m_target = (string)raw["target"];
			if (raw.ContainsKey("slots")) {
				var slots = (JsonCollection)raw["slots"];
				foreach (var slot in slots) {
					m_slots.Add((int)slot);
				}
			}
		}

		protected override void OnInitialize() {
			// "all" hits background, units and chat. "field" hits background and units.
			// "background", "unit" and "chara" each hit one part.
			if (Array.IndexOf(new[] { "all", "field", "background" }, m_target) >= 0) {
				engine.background.SetColorMatrix(m_matrix);
			}
			if (Array.IndexOf(new[] { "all", "field", "unit" }, m_target) >= 0) {
				engine.unitManager.SetColorMatrix(m_matrix, null, string.Empty);
			}
			if (Array.IndexOf(new[] { "all", "chara" }, m_target) >= 0) {
				engine.chat.SetColorMatrix(m_matrix);
			}
			// "right" and "left" recolour only that side's units in the listed slots; slots stays
			// empty when the key is absent.
			if (m_target == "right") {
				engine.unitManager.SetColorMatrix(m_matrix, m_slots, "right");
			}
			if (m_target == "left") {
				engine.unitManager.SetColorMatrix(m_matrix, m_slots, "left");
			}
			Finish();
		}
	}
}
