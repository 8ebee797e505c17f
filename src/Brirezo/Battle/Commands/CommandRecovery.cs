/*
 * Heals or revives one unit and can also replace its bad states and debuffs and play a sound, all
 * in one step. The constructor already marks a revive on the unit's model. OnInitialize applies
 * the life change and the state lists and then finishes. OnFinish undoes the green tint that a
 * positive value turned on.
 */
using Brirezo.Battle.Core;
using Brirezo.Models;
using Brirezo.Extensions;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class CommandRecovery
	: Core.Command
	{
		readonly int m_charaIndex;
		readonly bool m_revive;
		readonly int m_value;
		/// <summary>
		/// Null when the JSON has no "states" key; then the unit's states are left as they are.
		/// </summary>
		readonly JsonCollection m_states;
		readonly JsonCollection m_debuffs;

		readonly string m_soundName;

		BattleUnit m_unit;


		public CommandRecovery( JsonDictionary raw )
		: base( raw )
		{
			m_charaIndex = (int)raw[ "chara" ];
			m_revive = raw.ContainsKey( "revive" ) && (bool)raw[ "revive" ];
			m_value = raw.ContainsKey( "value" ) ? (int)raw[ "value" ] : 0;
			m_states = (JsonCollection)( raw.ContainsKey( "states" ) ? raw[ "states" ] : null );
			m_debuffs = (JsonCollection)( raw.ContainsKey( "debuffs" ) ? raw[ "debuffs" ] : null );
			if ( raw.ContainsKey( "sound_name") )
			{
				m_soundName = (string)raw[ "sound_name" ];
			}
			// Manual break type with a fixed 10 frames, whatever the base read from the JSON.
			m_breakType = Core.Command.BREAKTYPE_MANUAL;
			m_frameMax  = 10;
			var unit = engine.unitManager.Get( m_charaIndex );
			// Revival is simulated on the model when the command is built, before it plays, so
			// code that runs in between sees the unit as alive.
			if ( m_revive )
				unit.model.SimulateRevive();
		}

		protected override void OnDispose()
		{
			m_unit = null;
		}


		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get( m_charaIndex );
			if ( m_revive )
				m_unit.Revive();

			// A positive value tints the unit green; OnFinish sets it back to white under the same
			// test.
			if( 0 < m_value )
				m_unit.ChangeColor( "green" );

			// Always called, even with value 0.
			m_unit.CalcLife( m_value );

			if ( m_states != null )
			{
				// Each JSON entry is turned into a string and the whole list is passed on; an
				// empty list is still applied.
				m_unit.model.SetBadStates( m_states.ConvertAll<string>( i => { return i.ToString(); } ).ToArray() );
			}

			if ( m_debuffs != null )
			{
				m_unit.model.SetDebuffs( m_debuffs.ConvertAll<string>( i => { return i.ToString(); } ).ToArray() );
			}

			if ( !string.IsNullOrEmpty( m_soundName ) )
			{
				engine.resources.LoadAndPlaySound( m_soundName );
			}
			Finish();
		}


		protected override void OnFinish()
		{
			if( 0 < m_value )
				m_unit.ChangeColor( "white" );
		}

	}
}
