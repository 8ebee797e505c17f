/*
 * Signals a tutorial checkpoint and stays active until Resume is called from outside, which
 * finishes the command.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandSystem : Command
	{
		public QuestCommandSystem(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Container.Get<TutorialService>().OnCheckPoint();
		}

		public void Resume()
		{
			Finish();
		}
	}
}
