/*
 * Builds battle units. CreateUnit wraps the raw JSON in a Unit model and registers its status
 * panel. It then instantiates the unit prefab, adds transmigration and weapon effects where the
 * model asks for them, and hides dead units. CreatePresident builds a unit from fixed values, with
 * no status panel or effects. DungeonEffect plays a named dungeon effect once on a unit.
 */
using System;
using Or.Serialization;
using MC = Brirezo.AS.MovieClass;
using Brirezo.Models;
using System.Collections;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.InnerCommands;
using UnityEngine;

namespace Brirezo.Battle
{
	public class UnitFactory
	{
		public readonly BattleEngine engine;

		public UnitFactory(BattleEngine engine)
		{
			this.engine = engine;
		}

		public BattleUnit CreateUnit(JsonDictionary raw)
		{
			Unit unitModel = new Unit(raw);
			engine.indicator.SetStatusPanel(unitModel);

			BattleUnit battleUnit = UnityEngine.Object.Instantiate(engine.resources.unitPrefab);
			battleUnit.Initialize(unitModel);

			if (unitModel.transmigrationCount > 0)
			{
				Effect transmigrationEffectBottom = engine.CreateTransmigrationEffect(battleUnit, "career_up_effect_n2", "add", "particle", "BattleEffect");
				transmigrationEffectBottom.Play();
				this.TransmigrationEffect(unitModel, battleUnit);
			}

			if (unitModel.visualEffect != null)
			{
				string weaponEffect = unitModel.visualEffect;
				string weaponEffectType = unitModel.visualEffectType;

				// Any type other than "add", including null, becomes "normal".
				switch (weaponEffectType)
				{
					case "add":
						weaponEffectType = "add"; //エフェクトAdd合成設定
						break;
					default:
						weaponEffectType = "normal"; //エフェクト通常設定
						break;
				}

				this.WeaponEffect(unitModel, battleUnit, weaponEffect, weaponEffectType);
			}

			// Dead units are still created and returned, only hidden.
			if (unitModel.isDeath)
			{
				battleUnit.visible = false;
			}

			return battleUnit;
		}

		public BattleUnit CreatePresident()
		{
			// This is a fixed model: card, job and slot are -1, life is 100 of 100, and the side
			// is "right".
			Hashtable restoreHash = new Hashtable()
			{
				{ "card_id", -1 },
				{ "job_id", -1 },
				{ "slot", -1 },
				{ "max_life", 100 },
				{ "now_life", 100 },
				{ "side", "right" },
				{ "skill_id", null },
			};

			// Unlike CreateUnit, no status panel is set for this model.
			Unit unitModel = new Unit(restoreHash.ToJson());

			BattleUnit battleUnit = UnityEngine.Object.Instantiate(engine.resources.unitPrefab);
			battleUnit.Initialize(unitModel);

			if (unitModel.isDeath)
			{
				battleUnit.visible = false;
			}

			return battleUnit;
		}



		/// <summary>
        /// ダンジョン討伐時の演出
        /// </summary>
		public void DungeonEffect(BattleUnit _unit,string _mcname) {
			Effect dungeonEffect = engine.CreateDungeonEffect(_unit, _mcname, "dungeon", "normal", "particle", "BattleEffect");
			dungeonEffect.PlayOnce();
        }

		/// <summary>
		/// クルセイド・バトル転生時の演出
		/// </summary>
		/// <param name="_model"></param>
		/// <param name="_unit"></param>
		private void TransmigrationEffect(Unit _model,BattleUnit _unit) {

			if (_model.transmigrationCount > 0)
			{
				Effect transmigrationEffectBottom = engine.CreateTransmigrationEffect(_unit, "career_up_effect_n2", "add", "particle", "BattleEffect");
				transmigrationEffectBottom.Play();
			}
		}

		/// <summary>
		/// クルセイド・バトル【武器変更】効果時のエフェクト
		/// </summary>
		/// <param name="_model"></param>
		/// <param name="_unit"></param>
		private void WeaponEffect(Unit _model, BattleUnit _unit, string _effectName, string _effectType = "normal") {

			//武器エフェクトの再生フレームをランダム化
	        int randomFrame = UnityEngine.Random.Range(0, 24);
			// Range with int arguments excludes the upper bound, so the start frame is 0 to 23.
			// The effect name is passed as both of the first two name arguments.
			Effect weaponChangeEffect = engine.CreateWeaponEffect(_unit, _effectName, _effectName, _effectType);

			weaponChangeEffect.PlaySetFrame(randomFrame);
		}
	}
}
