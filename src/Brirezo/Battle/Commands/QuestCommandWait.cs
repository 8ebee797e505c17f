/*
 * Holds the script for a number of frames. A zero-frame wait finishes during construction;
 * otherwise each update compares the frame count with the limit.
 */
using Brirezo.Battle;
using Brirezo.Battle.Commands;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandWait : Command
	{
		public QuestCommandWait(JsonDictionary raw)
			: base(raw)
		{
			if (m_frameMax == 0f)
			{
				Finish();
			}
		}

		protected override void OnUpdate()
		{
			if (m_frameCount >= m_frameMax)
			{
				Finish();
			}
		}
	}
}
