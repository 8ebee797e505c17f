/*
 * Raises or lowers one unit's height from where it is now to a target "to.y" over the command's
 * run, with optional cubic easing. OnFinish sets the exact target height.
 */
using Brirezo.Components.Battle;
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandUp
	: Core.Command
	{
		readonly int m_charaIndex;
		readonly float m_toHeight;
		readonly string m_ease = string.Empty;

		BattleUnit m_unit;
		float m_fromHeight;

		public CommandUp( JsonDictionary raw )
		: base( raw )
		{
			m_charaIndex = (int)raw[ "chara" ];
			m_toHeight = (float)raw[ "to" ][ "y" ];
			// Read without a key check, so the JSON must hold "ease"; any value other than "in",
			// "out" or "in-out" gives linear motion.
			m_ease = (string)raw[ "ease" ];
		}

		protected override void OnDispose()
		{
			m_unit = null;
		}


		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get( m_charaIndex );
			// The start height is read when the command runs, so an earlier jump or rise is taken
			// into account.
			m_fromHeight = m_unit.GetHeight();
		}

		protected override void OnUpdate()
		{
			var ratio = m_ease == "in" ?
						TweenLWF.Tween.Easing.Cubic.In( this.ratio ) :
						m_ease == "out" ?
						TweenLWF.Tween.Easing.Cubic.Out( this.ratio ) :
						m_ease == "in-out" ?
						TweenLWF.Tween.Easing.Cubic.InOut( this.ratio ) :
						this.ratio;
			// Linear blend of the eased ratio: from 0 to 4 with linear easing at ratio 0.25 gives
			// 1.
			var height = ( m_toHeight - m_fromHeight ) * ratio + m_fromHeight;
			m_unit.SetHeight( height );
			// Move at the same grid position applies the new height.
			m_unit.Move( m_unit.gridPosition );
		}


		protected override void OnFinish()
		{
			m_unit.SetHeight( m_toHeight );
			m_unit.Move( m_unit.gridPosition );
		}

	}
}
