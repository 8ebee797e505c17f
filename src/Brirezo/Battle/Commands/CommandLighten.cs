/*
 * Fades the battle overlay to white by the given amount. The fade takes as long as the command's
 * frame count.
 */
using Brirezo.Battle.Core;
using Brirezo.Components.Battle;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandLighten
	: Core.Command
	{
		readonly float m_value;
		float m_alpha;

		public CommandLighten( JsonDictionary raw )
		: base( raw )
		{
			m_value = (float)raw[ "value" ];
		}

		protected override void OnInitialize()
		{
			// The frame count is divided by 30 to get the duration in seconds, so 15 frames give
			// 0.5.
			engine.battleOverlay.FadeTo( m_value, m_frameMax / 30.0f, Color.white );
		}
	}
}
