/*
 * Starts a 0.3 fade-out on the unit at the given index and finishes at once, so later commands do
 * not wait for the fade.
 */
using Brirezo.Services;
using Or.Serialization;

namespace Brirezo.Battle.InnerCommands
{
	public class CommandErase : Core.Command
	{
		private readonly int m_charaIndex;
		private BattleUnit m_unit;

		public CommandErase(int charaIndex)
		{
			m_charaIndex = charaIndex;
		}

		protected override void OnDispose()
		{
			m_unit = null;
		}

		protected override void OnInitialize()
		{
			m_unit = engine.unitManager.Get(m_charaIndex);
			m_unit.FadeOut(0.3f);
			Finish();
		}
	}
}
