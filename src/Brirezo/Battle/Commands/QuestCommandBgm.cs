/*
 * Starts the named background music through the shared sound service and finishes at once, so the
 * script never waits for the track.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandBgm : Command
	{
		private readonly string m_bgmName;

		public QuestCommandBgm(JsonDictionary raw)
			: base(raw)
		{
			m_bgmName = (string)raw["bgm_name"];
		}

		protected override void OnInitialize()
		{
			Container.Get<SoundService>().Bgm.Play(m_bgmName);
			Finish();
		}
	}
}
