/*
 * Hides the unit at index "to" and finishes at once, so it uses no frames of its own.
 */
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class CommandHide
	: Core.Command
	{
		int m_to = -1;
		public CommandHide( JsonDictionary raw )
		: base( raw )
		{
			m_to = (int)raw[ "to" ];
		}

		protected override void OnInitialize()
		{
			BattleUnit charater = engine.unitManager.Get( m_to );
			charater.visible = false;
			Finish();
		}

	}
}
