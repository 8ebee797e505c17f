/*
 * Switches the battle background image. The image is queued for loading when the command is built,
 * and shown when the command runs. OnInitialize also loads special voices from the "features" list
 * and then finishes at once.
 */
using Or.Serialization;

using Brirezo.Battle.Core;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandBackground
	: Core.Command
	{
		readonly string m_imageName;
		readonly JsonCollection m_features;

		public QuestCommandBackground( JsonDictionary raw )
		: base( raw )
		{
			m_features = raw[ "features" ].collection;
			m_imageName = (string)raw[ "image_name" ];
			// The name fills both placeholders, so "forest" gives "BattleBg/forest/forest.png".
			engine.resources.AddLoadUri( string.Format( "BattleBg/{0}/{0}.png", m_imageName ), true );
		}

		protected override void OnInitialize()
		{
			// The features list is passed as read from the JSON; the third argument is null.
			SpecialVoiceHelper.LoadSpecialVoiceBattle( engine, m_features, null );
			engine.ChangeBackground( m_imageName );
			Finish();
		}
	}
}
