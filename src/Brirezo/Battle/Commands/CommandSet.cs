/*
 * Runs a group of child commands side by side. Each update advances every child, disposes and
 * drops finished ones, and counts those not yet triggered. When none are left untriggered, the set
 * triggers and marks itself done. It finishes only once every child has finished.
 */
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using System;
using System.Collections.Generic;

namespace Brirezo.Battle.Commands
{
	public class CommandSet
	: Core.Command
	{
		/// <summary>
		/// Filled by Entry before the set runs; the set owns the children and disposes each one as
		/// it finishes.
		/// </summary>
		List<Core.Command> m_activeCommands = new List<Core.Command>();

		public CommandSet( JsonDictionary raw )
		: base( raw )
		{
		}

		protected override void OnDispose()
		{
			m_activeCommands.Clear();
			m_activeCommands = null;
		}


		protected override void OnInitialize()
		{
			// Each child gets one update as soon as the set starts, so they all begin together.
			m_activeCommands.ForEach( command => { command.Update(); } );
		}


		protected override void OnUpdate()
		{
			// Counted before finished children are removed, so a child that triggers and finishes
			// in the same pass still counts as triggered.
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

			// An empty set reaches this on its first update and triggers, marks done and finishes
			// at once.
			if ( remain == 0 )
			{
				Trigger();
				Done();
				if ( m_activeCommands.Count == 0 )
					Finish();
			}
		}

		protected override void OnCompleteFrame()
		{
			// The set's own frame limit can trigger it even while children are still running.
			Trigger();
		}

		public void Entry( Core.Command command )
		{
			m_activeCommands.Add( command );
		}

		public Core.Command Find( Predicate<Core.Command> match )
		{
			return Core.Command.Find( m_activeCommands, match );
		}
	}
}
