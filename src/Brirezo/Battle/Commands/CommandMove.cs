/*
 * Shifts one unit by a relative x/z offset over the command's run, with optional cubic easing.
 * Offsets are mirrored for left-side units. Only the axes with a non-zero offset are changed, so a
 * move on one axis leaves the other axis as it is.
 */
using Brirezo.Components.Battle;
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandMove
	: Core.Command
	{
		readonly int m_charaIndex;

		BattleUnit m_unit;
		float m_x = 0;
		float m_z = 0;
		Vector3 m_toPoint;
		Vector3 m_fromPoint;
		/// <summary>
		/// Empty, or any value other than "in", "out" or "in-out", gives linear motion.
		/// </summary>
		string m_ease = string.Empty;

		public CommandMove( JsonDictionary raw )
		: base( raw )
		{
			m_charaIndex = (int)raw[ "chara" ];
			if ( raw.ContainsKey( "to" ) )
			{
				m_x = (float)raw[ "to" ][ "x" ];
				m_z = (float)raw[ "to" ][ "z" ];
			}
			if ( raw.ContainsKey( "ease" ) )
			{
				m_ease = (string)raw[ "ease" ];
			}
		}


		protected override void OnDispose()
		{
			m_unit = null;
		}


		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get( m_charaIndex );
			m_fromPoint = m_unit.gridPosition;
			// Left-side units face the other way, so the offset is negated; x 2 becomes -2 for
			// them.
			if( m_unit.side == "left" )
			{
				m_x *= -1;
				m_z *= -1;
			}
			// The target is taken relative to where the unit stands when the command starts, not
			// to its default slot.
			m_toPoint = new Vector3( m_fromPoint.x + m_x,
									 0f,
									 m_fromPoint.z + m_z );
		}

		protected override void OnUpdate()
		{
			Move( m_unit );
		}


		protected override void OnFinish()
		{
			// Runs the same interpolation once more at the final ratio, so the unit ends on the
			// computed target.
			Move( m_unit );
		}


		/// <summary>
		/// Virtual, so subclasses can change how the eased position is applied.
		/// </summary>
		protected virtual void Move( BattleUnit unit )
		{
			var ratio = m_ease == "in" ?
						TweenLWF.Tween.Easing.Cubic.In( this.ratio ) :
						m_ease == "out" ?
						TweenLWF.Tween.Easing.Cubic.Out( this.ratio ) :
						m_ease == "in-out" ?
						TweenLWF.Tween.Easing.Cubic.InOut( this.ratio ) :
						this.ratio;
			var to = unit.gridPosition;

			// An axis with a zero offset is skipped and keeps whatever value the unit now has. For
			// example, from x 1 with offset 2 on the left side, the target is -1, and at ratio 0.5
			// x is 0.
			if ( m_x < -Mathf.Epsilon || Mathf.Epsilon < m_x )
				to.x = Mathf.Lerp( m_fromPoint.x, m_toPoint.x, ratio );

			if ( m_z < -Mathf.Epsilon || Mathf.Epsilon < m_z )
				to.z = Mathf.Lerp( m_fromPoint.z, m_toPoint.z, ratio );

			unit.Move( to );
		}

	}
}
