/*
 * Plays a named effect that is built at construction and keeps the command running until the
 * effect reports that it is done.
 */
using Brirezo;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandEffect : Command
	{
		private Effect m_effect;

		public QuestCommandEffect(JsonDictionary raw)
			: base(raw)
		{
			m_effect = EffectFactory.CreateEffect(Command.engine, (string)raw["effect_name"], "root", true, "BattleEffect", (string)raw["blend"]);
		}

		protected override void OnInitialize()
		{
			m_effect.PlayOnce();
		}

		protected override void OnUpdate()
		{
			// Checked on each update, since PlayOnce is given no completion callback here.
			if (m_effect.isFinish)
			{
				Finish();
			}
		}
	}
}
