/*
 * Plays a prize-box effect for the given rarity while the prize indicator fades in. After the
 * effect ends it records the box, fades the indicator out and finishes.
 */
using Brirezo;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandDrop : Command
	{
		private readonly string m_rarity;

		private Effect m_effect;

		public QuestCommandDrop(JsonDictionary raw)
			: base(raw)
		{
			m_rarity = (string)raw["rarity"];
		}

		protected override void OnInitialize()
		{
			Command.engine.prizeBoxesIndicator.fader.Show(0.5f, null);
			Command.engine.resources.LoadAndPlaySound("_30710100");
			m_effect = EffectFactory.CreatePrizeBoxEffect(Command.engine, m_rarity);
			m_effect.PlayOnce(delegate
			{
				Command.engine.prizeBoxes.Add(m_rarity);
				Command.engine.prizeBoxesIndicator.fader.Hide(0.5f, null);
				Finish();
			});
		}
	}
}
