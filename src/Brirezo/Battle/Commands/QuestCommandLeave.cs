/*
 * Has no effect of its own and finishes as soon as it starts.
 */
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandLeave : Command
	{
		public QuestCommandLeave(JsonDictionary raw)
			: base(raw)
		{
		}

		protected override void OnInitialize()
		{
			Finish();
		}
	}
}
