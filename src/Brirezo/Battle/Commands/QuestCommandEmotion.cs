/*
 * Plays an emotion effect over each listed slot on one side that holds a unit, and finishes right
 * away without waiting for the effects.
 */
using System;
using Brirezo;
using Brirezo.Components;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandEmotion : Command
	{
		private readonly string m_emotionName;

		private readonly string m_side;

		private readonly JsonCollection m_slots;

		public QuestCommandEmotion(JsonDictionary raw)
			: base(raw)
		{
			m_emotionName = (string)raw["emotion_name"];
			m_side = (string)raw["side"];
			m_slots = (JsonCollection)raw["slots"];
			Trigger();
		}

		protected override void OnInitialize()
		{
			m_slots.ForEach(delegate(JsonObject slot)
			{
				if (Command.engine.unitManager.Contains(m_side, (int)slot))
				{
					GetEffect((int)slot).PlayOnce();
				}
			});
			Finish();
		}

		private Effect GetEffect(int slot)
		{
			// The slot is mapped to a grid cell and then to a position, and the effect name is the
			// emotion name with "emotion_" in front.
			UnityEngine.Vector3 grid = BattleGridLayout.SlotToGrid(m_side, slot);
			UnityEngine.Vector2 position = BattleGridLayout.GridToPosition(grid);
			return EffectFactory.CreateEmotion(Command.engine, "emotion_" + m_emotionName, position);
		}
	}
}
