/*
 * Does no work of its own and finishes as soon as it is initialised, so the script moves on.
 */
using Brirezo.Battle;
using Brirezo.Battle.Commands;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandEnter : Command
	{
		public QuestCommandEnter(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Finish();
		}
	}
}
