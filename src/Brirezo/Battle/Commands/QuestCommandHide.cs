/*
 * Hides the units in the listed slots on one side and finishes at once. Slots with no unit are
 * skipped, and hidden units are only made invisible, not removed.
 */
using System;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandHide : Command
	{
		private readonly JsonCollection m_slots;

		private readonly string m_side;

		public QuestCommandHide(JsonDictionary raw)
			: base(raw)
		{
			m_slots = (JsonCollection)raw["slots"];
			m_side = (string)raw["side"];
		}

		protected override void OnInitialize()
		{
			UnitManager unitManager = Command.engine.unitManager;
			m_slots.ForEach(delegate(JsonObject slot)
			{
				if (unitManager.Contains(m_side, (int)slot))
				{
					BattleUnit unit = unitManager.Get(m_side, (int)slot);
					unit.visible = false;
				}
			});
			Finish();
		}
	}
}
