/*
 * Ends the quest in order: the engine's clear sequence runs, then the finish request, then the
 * engine's finish handling with the result, and only then does the command finish.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.Helpers;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandFinish : Command
	{
		public QuestCommandFinish(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Command.engine.QuestClear(delegate
			{
				QuestAmf.finishAmf(delegate(JsonObject result)
				{
					Command.engine.Finish((JsonDictionary)result, delegate
					{
						Finish();
					});
				});
			});
		}
	}
}
