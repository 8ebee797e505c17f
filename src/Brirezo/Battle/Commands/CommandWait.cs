/*
 * Waits for the command's frame count without doing anything itself. A frame count of 0 finishes
 * it as soon as it is built.
 */
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class CommandWait
	: Core.Command
	{
		public CommandWait( JsonDictionary raw )
		: base( raw )
		{
			if ( m_frameMax == 00 )
				Finish();
		}
	}
}
