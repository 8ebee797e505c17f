/*
 * Shows what happens when a dungeon unit is defeated. A death effect is chosen by the unit's rare,
 * floor-boss or area-boss flag. If the unit drops treasure, a drop effect for its rarity plays,
 * followed by a shift effect. Two sounds play once the command reaches frame 18. When the current
 * effect ends, the unit is added to the treasure box count and the command finishes.
 */
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Battle.InnerCommands
{
	public class CommandDungeonDrop : Core.Command
	{
		private readonly int m_charaIndex;
		private Effect m_effect;
		private Effect m_DeathEffect;
		private bool m_soundPlayed;
		BattleUnit unit;

		public CommandDungeonDrop(JsonDictionary raw) : base(raw)
		{
			m_charaIndex = (int)raw["chara"];
		}

		protected override void OnDispose()
		{
			m_effect = null;
			m_DeathEffect = null;
		}

		protected override void OnInitialize()
		{
			unit = engine.unitManager.Get(m_charaIndex);
			DungeonDeathEffect();
			// A unit without a treasure drop finishes right after its death effect starts, and
			// that effect is not awaited.
			if (unit != null && unit.isTreasureDrop == false)
			{
				Finish();
				return;
			}
			var ClearUnit = engine.unitManager.GetAll("left");

			// For example, TreasureDropRarity 3 gives "dungeon_item_drop_gold".
			m_effect = EffectFactory.CreateEffect(engine, "dungeon", "dungeon_item_drop_" + getEffectName(unit.TreasureDropRarity), false, "BattleShadow", BREAKTYPE_NONE);
			m_effect.SetPosition(unit.footPosition);
			m_effect.PlayOnce(() =>
			{
				OnComple();
			});
		}

		/// <summary>
		/// This replaces m_effect with the shift effect, so the isFinish check in OnUpdate then
		/// waits on the shift effect instead of the drop effect.
		/// </summary>
		private void OnComple()
		{
			m_effect = EffectFactory.CreateEffect(engine, "dungeon", "dungeon_item_shift_" + getEffectName(unit.TreasureDropRarity), false, "BattleShadow", BREAKTYPE_NONE);
			m_effect.SetPosition(unit.footPosition);
			m_effect.PlayOnce();
		}

		/// <summary>
		/// Rarities 1 to 4 map to bronze, silver, gold and platina. Any other value returns an
		/// empty string, which leaves the effect name ending in "_".
		/// </summary>
		private string getEffectName(int _rarity)
		{
			string effectName = string.Empty;
			if (_rarity == 1)
			{
				effectName = "bronze";
			}
			if (_rarity == 2)
			{
				effectName = "silver";
			}
			if (_rarity == 3)
			{
				effectName = "gold";
			}
			if (_rarity == 4)
			{
				effectName = "platina";
			}
			return effectName;
		}

		protected override void OnUpdate()
		{
			if (unit != null && unit.isTreasureDrop == false)
			{
				Finish();
				return;
			}

			// m_soundPlayed keeps the two sounds to a single playback once the frame count reaches
			// 18.
			if (!m_soundPlayed && m_frameCount >= 18f)
			{
				engine.resources.LoadAndPlaySound("_20080802");
				engine.resources.LoadAndPlaySound("_20080302");
				m_soundPlayed = true;
			}

			if (m_effect.isFinish)
			{
				//ボックス数を加算
				engine.setDungeonTreasureBoxCount(unit);
				Finish();
				return;
			}
		}

		/// <summary>
		/// Only the first flag that is set, checked in the order rare, floor boss, area boss, picks
		/// an effect. If none is set, no death effect plays and m_DeathEffect stays null.
		/// </summary>
		private void DungeonDeathEffect()
		{
			// 死亡演出
			if (unit.isRare)
			{
				m_DeathEffect = EffectFactory.CreateEffect(engine, "scenario", "dungeon_break_rare", false, "UI", BREAKTYPE_NONE);
				m_DeathEffect.SetPosition(unit.footPosition);
				m_DeathEffect.PlayOnce();
			}
			else if (unit.isFloorBoss)
			{
				m_DeathEffect = EffectFactory.CreateEffect(engine, "scenario", "dungeon_break_gatekeeper", false, "UI", BREAKTYPE_NONE);
				m_DeathEffect.SetPosition(unit.footPosition);
				m_DeathEffect.PlayOnce();
			}
			else if (unit.isAreaBoss)
			{
				m_DeathEffect = EffectFactory.CreateEffect(engine, "scenario", "dungeon_break_areaboss", false, "UI", BREAKTYPE_NONE);
				m_DeathEffect.SetPosition(unit.footPosition);
				m_DeathEffect.PlayOnce();
			}
		}
	}
}
