/*
 * Runs the whole battle as a sequence of turns and other commands. Each update advances the active
 * commands. Once all of them have triggered, it loads the next one, but turns are held back while
 * their targets or actor are still busy. Pause commands take priority over the queue and are ended
 * from outside through Resume. Tutorial stop points can insert a pause at chosen turn indexes. The
 * sequence triggers and finishes once nothing queued is left except death-animation turns and no
 * active command remains.
 */
using Or.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

using Brirezo.Battle.Core;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.InnerCommands;
using Brirezo.Components.Battle;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;

namespace Brirezo.Battle.Commands
{
	public class CommandTurns
	: Core.Command
	{
		List<Core.Command> m_commands = new List<Core.Command>();
		List<Core.Command> m_activeCommands = new List<Core.Command>();
		List<Core.Command> m_pauseCommands = new List<Core.Command>();
		Core.Command m_currentCommand = null;
		/// <summary>
		/// Turn indexes at which a tutorial checkpoint fires; null disables them.
		/// </summary>
		List<int> m_stopTurnIndexes = null;

		public int currentTurn{ get; private set; }
		public int turnCount{
			get{
				// Falls back to 0 after OnDispose has cleared the list.
				return m_commands != null ? m_commands.Count : 0;
			}
		}
		public bool isActivateBattle{ get; private set; }
		public bool isPause{ get; private set; }

		public CommandTurns( JsonDictionary raw, JsonCollection stopTurns = null )
		: base( raw )
		{
			m_stopTurnIndexes = stopTurns == null ? null : stopTurns.ConvertAll<int>( i => (int)i );
		}

		protected override void OnDispose()
		{
			m_commands.Clear();
			m_commands = null;
			m_activeCommands.Clear();
			m_activeCommands = null;
			m_pauseCommands.Clear();
			m_pauseCommands = null;
			m_currentCommand = null;
		}

		protected override void OnUpdate()
		{
			// Only while a tutorial is open, and only when the current turn is one of the stop
			// indexes; the first stop index is then removed, whichever one matched.
			if( Container.Get<TutorialService>().already && m_stopTurnIndexes != null && 0 < m_stopTurnIndexes.Count && m_stopTurnIndexes.FindIndex( i => i == currentTurn ) > -1 )
			{
				// No active command is updated on this frame; the queued pause is loaded on a
				// later update, after the active commands have triggered.
				m_stopTurnIndexes.Shift();
				Container.Get<TutorialService>().OnCheckPoint();
				Pause();
			}
			else
			{
				// Counts active commands not yet triggered; finished ones are disposed and dropped
				// in the same pass.
				int remain = m_activeCommands.Count;
				m_activeCommands.RemoveAll( i =>
				{
					i.Update();
					if ( i.isTriggered )
						remain--;
					if ( i.isFinished )
					{
						i.Dispose();
						return true;
					}

					return false;
				} );

				if ( remain == 0 )
				{
					LoadActiveCommand();
					// Queued turns that only play death animations do not stop the battle from
					// finishing. An empty queue ends it too, once the active commands are gone.
					if ( m_commands.Count == 0 || m_commands.TrueForAll( i => i is CommandTurn && ( i as CommandTurn ).isDeathAnimation ) )
					{
						Trigger();
						if ( m_activeCommands.Count == 0 )
							Finish();
					}
				}
			}
		}

		void LoadActiveCommand()
		{
			Core.Command nextCommand = null;
			// A pending pause always comes before the queue, and isPause stays true until Resume.
			if ( 0 < m_pauseCommands.Count )
			{
				isPause = true;
				nextCommand = m_pauseCommands.Shift();
			}
			else if ( 0 < m_commands.Count && ValidateNextCommand( m_commands[ 0 ] ) )
			{
				nextCommand = m_commands.Shift();
			}
			else
			{
				return;
			}
			m_currentCommand = nextCommand;
			m_activeCommands.Add( nextCommand );
			nextCommand.Update();
			if ( nextCommand.isTriggered )
			{
				// Commands that trigger at once chain into further loads in the same frame.
				LoadActiveCommand();
			}
			// Runs after any nested load, so currentTurn reflects the last command loaded.
			ActivateBattledProcessing();
		}

		void ActivateBattledProcessing()
		{
			var command = m_currentCommand as CommandTurn;
			if ( command != null )
			{
				isActivateBattle = true;
				// currentTurn is -1 for a turn built without an "index".
				currentTurn = command.index;
			}
		}

		bool ValidateNextCommand( Core.Command nextCommand )
		{
			var commandTurn = nextCommand as CommandTurn;
			// Only CommandTurn entries are checked; any other command may always start.
			if ( commandTurn == null )
				return true;
			if ( !ValidateTargets( commandTurn ) )
				return false;
			if ( !ValidateTarget( commandTurn ) )
				return false;
			return true;
		}

		bool ValidateTargets( CommandTurn command )
		{
			var targets = command.targets;
			if ( targets == null )
				return true;
			var units = engine.unitManager.GetAll();
			// Holds the turn while any target unit with a positive card id is alive and not in its
			// idle motion.
			return !Array.Exists( targets, i => { var unit = units[ i ]; return unit.cardId > 0 && !unit.isDeath && unit.currentMotion != "idle"; } );
		}

		bool ValidateTarget( CommandTurn command )
		{
			int chatacterId = command.charaId;
			var units = engine.unitManager.GetAll();
			// A turn with chara -1 waits until every living unit with a positive card id is idle.
			if ( chatacterId == -1 )
			{
				return !Array.Exists( units, i => { return i.cardId > 0 && !i.isDeath && i.currentMotion != "idle"; } );
			}
			var current = m_currentCommand as CommandTurn;
			if ( current != null && current.charaId > -1 )
			{
				var currUnit = units[ current.charaId ];
				var nextUnit = units[ chatacterId ];
				// The next turn waits while the current, unfinished turn belongs to a unit in the
				// same side and slot.
				if ( currUnit.side == nextUnit.side && currUnit.slot == nextUnit.slot && !current.isFinished )
				{
					return false;
				}
			}
			return true;
		}


		public void Entry( Core.Command command )
		{
			m_commands.Add( command );
		}

		public void Pause( Action onPaused = null )
		{
			// Queued, not applied at once; LoadActiveCommand picks it up before any other queued
			// command.
			m_pauseCommands.Add( new CommandPause( onPaused ) );
		}

		public void Resume()
		{
			isPause = false;
			( (CommandPause)m_currentCommand ).Finish();
		}

		public Core.Command Find( Predicate<Core.Command> match )
		{
			return Core.Command.Find( m_activeCommands, match );
		}

	}
}
