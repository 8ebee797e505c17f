/*
 * Plays one character's turn as a queue of child commands. The constructor resolves the unit and,
 * when a skill with targets applies, registers that skill's resources. LoadActiveCommand takes the
 * next queued command whenever the latest one triggers, and earlier ones keep running in
 * m_activeCommands until they finish. After-commands run only once the main queue is empty and
 * nothing is active. When both queues are empty, the turn triggers, returns the unit to idle and
 * finishes after the last active child ends.
 */
using Or.Serialization;
using System.Collections.Generic;
using System.Linq;

using Brirezo.Battle.Core;
using Brirezo.Battle.Extensions;
using Brirezo.Components.Battle;
using Brirezo.Models;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandTurn
	: Core.Command
	{
		public readonly int    charaId;
		public readonly int[]  targets;
		public readonly int    index;
		/// <summary>
		/// Set from outside; CommandTurns treats turns with this flag as allowed to be left over at
		/// the end of the battle.
		/// </summary>
		public bool isDeathAnimation{get;set;}

		/// <summary>
		/// Stays 0 when there is no unit, a bad state is given, the skill id is not positive or
		/// targets is null, which also stops the ticker in OnInitialize.
		/// </summary>
		readonly long m_skillId;

		List<Core.Command> m_commands = new List<Core.Command>();
		List<Core.Command> m_afterCommands = new List<Core.Command>();
		List<Core.Command> m_activeCommands = new List<Core.Command>();
		Core.Command m_activeCommand = null;

		BattleUnit m_unit;

		public CommandTurn( JsonDictionary raw )
		: base( raw )
		{
			charaId = (int)raw[ "chara" ];
			index   = raw.ContainsKey( "index" ) ? (int)raw[ "index" ] : -1;
			// Null when the JSON has no "targets"; then no skill is set up, and CommandTurns does
			// not check targets.
			targets = raw.ContainsKey( "targets" ) ? ( (JsonCollection)raw[ "targets" ] ).ConvertAll<int>( i => { return (int)i; } ).ToArray() : null;

			if ( 0 <= charaId )
			{
				m_unit = engine.unitManager.Get( charaId );
				// A turn caused by a bad state sets up no skill.
				if ( !raw.ContainsKey( "bad_state" ) || raw[ "bad_state" ] == null )
				{
					// An explicit "skill_id" wins over the unit model's own skill.
					var skillId = raw.ContainsKey( "skill_id" ) ? (long)raw[ "skill_id" ] : m_unit.model.skillId;
					if ( 0 < skillId && targets != null )
					{
						m_skillId = skillId;
						engine.resources.AddSkillDomain( skillId.ToString(), m_unit.side == "left" );
					}
				}
			}
		}


		protected override void OnDispose()
		{
			m_commands.Clear();
			m_commands = null;
			m_afterCommands.Clear();
			m_afterCommands = null;
			m_activeCommands.Clear();
			m_activeCommands = null;
			m_activeCommand = null;
			m_unit = null;
		}


		protected override void OnInitialize()
		{
			if ( m_unit != null )
			{
				// Pulls the unit 0.5 back on z for the turn; ReturnIdle undoes it with
				// ResetOffset.
				m_unit.offset = new Vector3( 0, 0, -0.5f );
			}
			if ( 0 < m_skillId )
			{
				// m_skillId can only be positive when m_unit was set, so m_unit is not null here;
				// right-side units use the ally ticker and others the enemy ticker.
				var target = m_unit.side == "right" ? engine.tickerAlly : engine.tickerEnemy;
				target.Show( m_skillId );
			}
			LoadActiveCommand();
		}


		protected override void OnUpdate()
		{
			m_activeCommands.RemoveAll( i =>
			{
				i.Update();
				if ( i.isFinished )
				{
					i.Dispose();
					return true;
				}
				return false;
			} );
			// The next command starts only after the latest one triggers, even if earlier ones are
			// still active.
			if ( m_activeCommand.isTriggered )
				LoadActiveCommand();
		}

		public void Entry( Core.Command command )
		{
			m_commands.Add( command );
		}

		public void EntryAfterCommand( Core.Command command )
		{
			m_afterCommands.Add( command );
		}

		public void Interrupt( Core.Command command )
		{
			// Puts the command ahead of everything already queued, so it runs next.
			m_commands.Insert( 0, command );
		}

		void LoadActiveCommand()
		{
			if ( !isLoadableNextCommand() )
			{
				return;
			}
			// Takes the next queued command; isLoadableNextCommand has just made sure there is
			// one.
			Core.Command command = m_commands.Shift();
			m_activeCommand = command;
			m_activeCommands.Add( command );
			command.Update();
			// A command that triggers on its first update lets the next one load in the same
			// frame, so a chain of instant commands runs at once.
			if ( command.isTriggered )
			{
				LoadActiveCommand();
			}
		}

		bool isLoadableNextCommand()
		{
			if ( m_commands.Count > 0 )
			{
				return true;
			}
			else if ( m_afterCommands.Count > 0 )
			{
				// After-commands wait until every active command has finished, then all move into
				// the main queue together.
				if ( m_activeCommands.Count == 0 )
				{
					m_commands.AddRange( m_afterCommands );
					m_afterCommands.Clear();
					return true;
				}
				return false;
			}
			// Both queues are empty, so the turn triggers. It can still be called again on later
			// updates while active children finish.
			Trigger();
			if ( m_activeCommand != null && m_activeCommand.isDone )
			{
				ReturnIdle();
			}
			if ( m_activeCommands.Count == 0 )
				Finish();
			return false;
		}

		void ReturnIdle()
		{
			// Only a living unit that is not already idle is reset, so dead units keep their last
			// motion.
			if( m_unit != null && !m_unit.isDeath && m_unit.currentMotion != "idle" )
			{
				m_unit.ResetOffset();
				m_unit.PlayMotion( "idle", 0 );
			}
		}
	}
}
