using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	/// <summary>
	/// Plays one sound; the set break type lets the next command start without waiting on it.
	/// </summary>
	public class CommandSound
	: Core.Command
	{
		readonly string m_soundName;

		public CommandSound( JsonDictionary raw )
		: base( raw )
		{
			m_breakType = Core.Command.BREAKTYPE_NONE;
			m_soundName = (string)raw[ "sound_name" ];
		}

		protected override void OnInitialize()
		{
			// An empty name does nothing but still ends the command.
			if ( !string.IsNullOrEmpty( m_soundName ) )
			{
				engine.resources.LoadAndPlaySound( m_soundName );
			}
			Finish();
		}
	}
}
