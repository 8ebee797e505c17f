/*
 * Makes one unit hop in place. It traces a half sine arc over the command's run, then lands it
 * back at height 0.
 */
using Brirezo.Components.Battle;
using Brirezo.Battle.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.Commands
{
	public class CommandJump
	: Core.Command
	{
		readonly int m_charaIndex;
		readonly float m_height;

		BattleUnit m_unit;

		public CommandJump( JsonDictionary raw )
		: base( raw )
		{
			m_charaIndex = (int)raw[ "chara" ];
			// Peak height of the arc, reached when ratio is 0.5.
			m_height = (float)raw[ "height" ];
		}

		protected override void OnDispose()
		{
			m_unit = null;
		}

		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get( m_charaIndex );
		}

		protected override void OnUpdate()
		{
			// sin(ratio·π) is 0 at both ends and 1 in the middle; with height 2 and ratio 0.25 the
			// unit is at about 2 × 0.707 ≈ 1.41.
			var height = Mathf.Sin( ratio * Mathf.PI );
			m_unit.SetHeight( m_height * height );
			// Move is called again at the same grid position so the new height is applied.
			m_unit.Move( m_unit.gridPosition );
		}


		protected override void OnFinish()
		{
			// Landing is forced to exactly 0, since the last update may stop short of ratio 1.
			m_unit.SetHeight( 0f );
			m_unit.Move( m_unit.gridPosition );
		}

	}
}
