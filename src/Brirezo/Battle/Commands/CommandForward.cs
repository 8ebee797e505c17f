/*
 * Moves one battle unit in a straight line over the grid, either to fixed x/z coordinates or to a
 * point near another unit, and can start it from a point off screen. The constructor only reads
 * the JSON. OnInitialize looks up the units and fixes both end points. OnUpdate places the unit
 * between them by the base command's ratio, and OnFinish puts it exactly on the target.
 */
using Brirezo.Models;
using Brirezo.Components.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandForward : Core.Command
	{
		readonly int m_charaIndex;
		readonly bool m_offscreen;
		/// <summary>
		/// -1 means no target unit, so OnInitialize uses m_x and m_z; a "to.chara" entry replaces
		/// it.
		/// </summary>
		readonly int m_toCharaIndex = -1;
		BattleUnit m_unit;
		float m_x = 0;
		float m_z = 0;
		Vector3 m_fromPoint,
				m_toPoint;

		public CommandForward( JsonDictionary raw )
		: base( raw )
		{
			m_charaIndex = (int)raw[ "chara" ];
			if ( raw.ContainsKey( "to" ) )
			{
				m_x = (float)raw[ "to" ][ "x" ];
				m_z = (float)raw[ "to" ][ "z" ];
			}
			// A "to" block may hold both coordinates and a chara; when it has a chara, the chara
			// target wins in OnInitialize.
			if ( raw.ContainsKey( "to" ) && ( (JsonDictionary)raw[ "to" ] ).ContainsKey( "chara" ) )
			{
				m_toCharaIndex = (int)raw[ "to" ][ "chara" ];
			}
			m_offscreen = raw.ContainsKey( "offscreen" ) && (bool)raw[ "offscreen" ];
		}

		protected override void OnDispose()
		{
			m_unit = null;
		}


		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get( m_charaIndex );
			// The start is taken when the command runs, not when it is built, so earlier moves of
			// the unit are already applied.
			m_fromPoint = m_offscreen ? GetOffScreenPoint( m_unit ) : m_unit.gridPosition;
			if ( 0 <= m_toCharaIndex )
			{
				var toUnit = engine.unitManager.Get( m_toCharaIndex );
				// y is forced to 0, so the unit moves on the ground plane.
				m_toPoint = new Vector3( toUnit.defaultGridPosition.x,
										 0,
										 toUnit.defaultGridPosition.z - 2 );
				// The net z shift depends on the target's side: with default z 10, a left target
				// gives 10 - 2 - 2 = 6 and a right target gives 10 - 2 + 2 = 10.
				m_toPoint.z -= toUnit.side == "left" ? 2 : -2;

			}
			else
			{
				m_toPoint = new Vector3( m_x, 0, m_z );
			}
		}

		protected override void OnUpdate()
		{
			var position = Vector3.Lerp( m_fromPoint, m_toPoint, ratio );
			m_unit.Move( position );
			if ( m_unit.cardId == -1 && engine.fairy != null )
				engine.fairy.SetFairy( m_unit );
			// An off-screen entry makes the unit visible once it starts moving, but a dead unit
			// stays hidden.
			if ( m_offscreen && !m_unit.isDeath )
				m_unit.visible = true;

		}


		protected override void OnFinish()
		{
			m_unit.Move( m_toPoint );
		}

		Vector3 GetOffScreenPoint( BattleUnit unit )
		{
			Vector3 point;
			point = new Vector3( unit.defaultGridPosition.x,
								 unit.defaultGridPosition.y,
								 unit.defaultGridPosition.z );
			// Right-side units start 8 lower on z and others 8 higher; with default z 10 that is 2
			// or 18.
			point.z -= unit.side == "right" ? 8 : -8;
			return point;
		}

	}
}
