/*
 * Plays a character voice line for a unit that is not on the left side, if the Rules checks allow
 * it. The constructor does the whole decision and calls Finish when nothing should play.
 * OnInitialize plays the chosen voice for the unit's card and finishes.
 */
using Brirezo.Components.Battle;
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandVoice
	: Core.Command
	{
		readonly int m_cardId;
		readonly string m_voiceName;

		public CommandVoice( JsonDictionary raw )
		: base( raw )
		{
			Unit unit = engine.unitManager.Get( (int)raw[ "chara" ] ).model;

			// Left-side units return here, before the card id and voice name are read.
			if ( unit.side == "left" )
			{
				Finish();
				return;
			}

			m_cardId = (int)unit.cardId;
			m_voiceName = (string)raw[ "voice_name" ];

			bool canPlay = false;
			if( raw.ContainsKey( "voice_type" ) )
			{
				// With a "voice_type" key, only "miss" can play, and only if Rules allows the
				// avoid voice; any other type leaves canPlay false.
				if( (string)raw[ "voice_type" ] == "miss" )
					canPlay = Rules.CanPlayAvoidVoice();
			}
			else
			if ( raw.ContainsKey( "critical" ) && (bool)raw[ "critical" ] )
			{
				// A critical hit replaces the given voice name with this fixed one, gated by the
				// unit's job.
				m_voiceName = "v007";
				canPlay = Rules.CanPlayCriticalVoice( (int)unit.jobId );
			}
			else
			{
				canPlay = Rules.CanPlayAttackVoice();
			}

			if ( !canPlay )
				Finish();
		}

		protected override void OnInitialize()
		{
			engine.resources.LoadAndPlayVoice( m_cardId, m_voiceName );
			Finish();
		}
	}
}
