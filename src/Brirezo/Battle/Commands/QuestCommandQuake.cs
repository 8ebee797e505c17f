/*
 * Shakes the battle canvas by four units per point of value, so a value of 3 gives a range of 12
 * on both axes, for frames / 30 seconds. It finishes without waiting for the shake to end.
 */
using UnityEngine;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandQuake : Command
	{
		private readonly float m_rangeX;

		private readonly float m_rangeY;

		public QuestCommandQuake(JsonDictionary raw)
			: base(raw)
		{
			m_rangeX = (int)raw["value"] * 4;
			m_rangeY = (int)raw["value"] * 4;
		}

		protected override void OnInitialize()
		{
			iTween.ShakePosition(Command.engine.battleCanvas.gameObject, new Vector3(m_rangeX, m_rangeY, 0f), (float)m_frameMax / 30f);
			Finish();
		}
	}
}
