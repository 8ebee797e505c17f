/*
 * Fades the full-screen overlay in or out and finishes when the fade completes. The chat is always
 * hidden first, and with the "hide" type the right-side units and the president are hidden too.
 */
using System;
using UnityEngine;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandFade : Command
	{
		private readonly Color m_color = Color.black;

		private readonly string m_fadeType;

		public QuestCommandFade(JsonDictionary raw)
			: base(raw)
		{
			m_breakType = BREAKTYPE_AUTO;
			// The duration is given in frames at 30 per second and defaults to 12, so a default
			// fade takes 0.4 seconds.
			m_frameMax = ((!raw.ContainsKey("fade")) ? 12 : ((int)raw["fade"]));
			m_fadeType = ((!raw.ContainsKey("fade_type")) ? string.Empty : ((string)raw["fade_type"]));
			if (raw.ContainsKey("color"))
			{
				string colorName = raw["color"].ToString();
				if (colorName == "white")
				{
					m_color = Color.white;
				}
			}
		}

		protected override void OnInitialize()
		{
			if (m_fadeType == "hide")
			{
				UnitManager unitManager = Command.engine.unitManager;
				Array.ForEach(unitManager.GetAll("right"), delegate(BattleUnit i)
				{
					i.visible = false;
				});
				unitManager.president.visible = false;
			}
			Command.engine.chat.Hide();
			// The direction toggles: a fully clear overlay fades to opaque, and an overlay with
			// any opacity fades back to clear.
			float value = ((!(Command.engine.screenOverlay.a > 0f)) ? 1 : 0);
			Command.engine.screenOverlay.FadeTo(value, (float)m_frameMax / 30f, m_color, delegate
			{
				Finish();
			});
		}
	}
}
