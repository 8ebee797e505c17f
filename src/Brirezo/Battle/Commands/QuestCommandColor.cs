/*
 * Applies a colour matrix from the command data to the background, the units and their status
 * indicators, or the chat, as chosen by a target string, and finishes at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandColor : Command
	{
		private readonly string m_target;

		private readonly Matrix4x4 m_matrix = Matrix4x4.identity;

		private readonly List<int> m_slots = new List<int>();

		public QuestCommandColor(JsonDictionary raw)
			: base(raw)
		{
			JsonCollection jsonCollection = (JsonCollection)raw["matrix"];
			List<float> list = new List<float>();
			// Each value is scaled from 0–255 to 0–1, so 255 becomes 1.0 and 51 becomes 0.2.
			for (int i = 0; i < jsonCollection.Count; i++)
			{
				list.Add((float)jsonCollection[i] / 255f);
			}
			// The list is read as rows of five values, so row r and column c come from index r * 5
			// + c. Only the top-left 3x3 block is set, and every other matrix entry keeps its
			// identity value.
			m_matrix.m00 = list[0];
			m_matrix.m01 = list[1];
			m_matrix.m02 = list[2];
			m_matrix.m10 = list[5];
			m_matrix.m11 = list[6];
			m_matrix.m12 = list[7];
			m_matrix.m20 = list[10];
			m_matrix.m21 = list[11];
			m_matrix.m22 = list[12];
			m_target = (string)raw["target"];
			if (raw.ContainsKey("slots"))
			{
				JsonCollection jsonCollection2 = (JsonCollection)raw["slots"];
				foreach (JsonObject item in jsonCollection2)
				{
					m_slots.Add((int)item);
				}
			}
		}

		protected override void OnInitialize()
		{
			// Targets overlap: "all" reaches every group below, "field" covers the background and
			// the units, and an unlisted target tints nothing but still finishes.
			if (Array.IndexOf(new string[3] { "all", "field", "background" }, m_target) >= 0)
			{
				Command.engine.background.SetColorMatrix(m_matrix);
			}
			if (Array.IndexOf(new string[3] { "all", "field", "unit" }, m_target) >= 0)
			{
				Command.engine.unitManager.SetColorMatrix(m_matrix, null, string.Empty);
				// Indices 0 to 5 cover six status indicators on each side.
				for (int i = 0; i < 6; i++)
				{
					Command.engine.indicator.playerUnitsStatusPanel.GetStatusIndicator(i).SetColorMatrix(m_matrix);
					Command.engine.indicator.enemyUnitsStatusPanel.GetStatusIndicator(i).SetColorMatrix(m_matrix);
				}
			}
			if (Array.IndexOf(new string[2] { "all", "chara" }, m_target) >= 0)
			{
				Command.engine.chat.SetColorMatrix(m_matrix);
			}
			// "right" tints only the listed slots and uses the player panel, while "left" uses the
			// enemy panel; with no slots in the data the list stays empty.
			if (m_target == "right")
			{
				Command.engine.unitManager.SetColorMatrix(m_matrix, m_slots, "right");
				foreach (int slot in m_slots)
				{
					Command.engine.indicator.playerUnitsStatusPanel.GetStatusIndicator(slot).SetColorMatrix(m_matrix);
				}
			}
			if (m_target == "left")
			{
				Command.engine.unitManager.SetColorMatrix(m_matrix, m_slots, "left");
				foreach (int slot in m_slots)
				{
					Command.engine.indicator.enemyUnitsStatusPanel.GetStatusIndicator(slot).SetColorMatrix(m_matrix);
				}
			}
			Finish();
		}
	}
}
