/*
 * Marks a page end in the quest script and finishes as soon as it starts.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandEndpage : Command
	{
		public QuestCommandEndpage(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Finish();
		}
	}
}
