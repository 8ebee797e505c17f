using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	/// <summary>
	/// Shakes the battle canvas by four pixels per point of "value" on both axes.
	/// </summary>
	public class CommandShake
	: Core.Command
	{
		readonly float m_rangeX;
		readonly float m_rangeY;

		public CommandShake( JsonDictionary raw )
		: base( raw )
		{
			m_rangeX = (int)raw[ "value" ] * 4;
			m_rangeY = (int)raw[ "value" ] * 4;
		}

		protected override void OnInitialize()
		{
			// Stops any shake still running and recentres the canvas first, so shakes never stack
			// or drift.
			Reset();
			iTween.ShakePosition( engine.battleCanvas.gameObject, new Vector3( m_rangeX, m_rangeY, 0f ), m_frameMax / 30f );
		}

		void Reset()
		{
			iTween.Stop( engine.battleCanvas.gameObject );
			engine.battleCanvas.transform.position = Vector2.zero;
		}
	}
}
