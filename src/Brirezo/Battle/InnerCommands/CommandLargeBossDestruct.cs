/*
 * Plays the break effect for a defeated large-boss unit. The constructor queues the idle motion of
 * the left leader. OnInitialize marks the unit's death animation as played and picks an all-break
 * or a single-break effect from the number of live slots. It also returns the left leader to idle
 * unless that leader is playing its death animation. OnUpdate plays two sounds once from frame 18
 * and finishes when the effect ends.
 */
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Battle.InnerCommands
{
	public class CommandLargeBossDestruct : Core.Command
	{
		private readonly int m_charaIndex;
		private Effect m_effect;
		private bool m_soundPlayed;

		public CommandLargeBossDestruct(JsonDictionary raw) : base(raw)
		{
			m_charaIndex = (int)raw["chara"];
			BattleUnit leader = engine.unitManager.GetLeader("left");
			// This queues the "idle" motion that OnInitialize may play on this same leader.
			engine.resources.AddLoadUri(leader.model, leader.side, "idle");
		}

		protected override void OnDispose()
		{
			m_effect = null;
		}

		protected override void OnInitialize()
		{
			BattleUnit unit = engine.unitManager.Get(m_charaIndex);

			unit.model.playedDeathAnimation = true;
			// 一人しか倒せないのに複数倒すのでループしないようになっています
			BattleUnit[] utList = engine.unitManager.GetAll("left");

			// 現在生存している敵キャラ目線のSlotを決めます（続けるゲーム判定用）
			int[] slots = LargeBossHelper.GetCurrentLiveSlotsDestruct(utList);
			string destructEffectName;
			// With one live slot left, or none, "quest_all_break" plays. With two or more, such as
			// slots {0, 3}, "quest_break" plays.
			if (slots.Length <= 1)
			{
				destructEffectName = "quest_all_break";
			}
			else
			{
				destructEffectName = "quest_break";
			}
			m_effect = EffectFactory.CreateEffect(engine, "scenario", destructEffectName, false, "UI", BREAKTYPE_NONE);
			m_effect.SetPosition(unit.footPosition);
			m_effect.PlayOnce();

			BattleUnit leaderModel = engine.unitManager.GetLeader("left");
			if (!leaderModel.model.playDeathAnimation)
			{
				leaderModel.PlayMotion("idle");
			}
		}

		protected override void OnUpdate()
		{
			if (!m_soundPlayed && m_frameCount >= 18f)
			{
				engine.resources.LoadAndPlaySound("_20080802");
				engine.resources.LoadAndPlaySound("_20080302");
				m_soundPlayed = true;
			}

			if (m_effect.isFinish)
			{
				Finish();
				return;
			}
		}
	}
}
