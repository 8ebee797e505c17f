/*
 * Builds scenario BattleUnit objects from the engine's unit prefab. Units come either from unit
 * JSON or, for the president, from a fixed right-side model with -1 card, job and slot ids and 100
 * of 100 life. Dead units start hidden, and units with a transmigration count above zero get the
 * career-up effect.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Models;
using Brirezo.Battle;
using Brirezo.Battle.Extensions;
using System;
using Brirezo.Services;
using Brirezo;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Components.Battle;
using Brirezo.SpriteCache;
using Brirezo.Queries;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Scenario
{
    public class ScenarioUnitFactory
    {
        public readonly ScenarioEngine engine;

        public ScenarioUnitFactory(ScenarioEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Parses the raw JSON into a Unit model, instantiates the prefab and initializes it with
        /// that model. The caller must parent the unit and register it.
        /// </summary>
        public BattleUnit CreateUnit(JsonDictionary raw)
        {
            Brirezo.Models.Unit unit = new Brirezo.Models.Unit(raw);

            var battleUnit = UnityEngine.Object.Instantiate(engine.resources.unitPrefab);
            battleUnit.Initialize(unit);

            if (unit.transmigrationCount > 0)
            {
                var effect = engine.CreateTransmigrationEffect(battleUnit, "career_up_effect_n2");
                effect.Play();
                TransmigrationEffect(unit, battleUnit);
            }

            // A dead unit is kept but made invisible, so it still occupies its side and slot.
            if(unit.isDeath)
            {
                battleUnit.visible = false;
            }

            return battleUnit;
        }

        public BattleUnit CreatePresident()
        {
            Brirezo.Models.Unit unit = new Brirezo.Models.Unit(HashtableExtension.ToJson(new Hashtable{
                {"card_id", -1},
                {"job_id", -1},
                {"slot", -1},
                {"max_life", 100},
                {"now_life", 100},
                {"side", "right"},
                {"skill_id", null}
            }));
            BattleUnit battleUnit = UnityEngine.Object.Instantiate(engine.resources.unitPrefab);
            battleUnit.Initialize(unit);

            if(unit.isDeath)
            {
                battleUnit.visible = false;
            }

            return battleUnit;
        }

        private void TransmigrationEffect(Brirezo.Models.Unit _model, BattleUnit _unit)
        {
			if (_model.transmigrationCount > 0)
			{
				var effect = engine.CreateTransmigrationEffect(_unit, "career_up_effect_n2");
				effect.Play();
			}
        }

        /// <summary>
        /// Starts a weapon effect at a random frame from 0 to 23; the int overload of Random.Range
        /// excludes its upper bound.
        /// </summary>
        private void WeaponEffect(Brirezo.Models.Unit _model, BattleUnit _unit, string _effectName, string _effectType="normal")
        {
            int _frame = UnityEngine.Random.Range(0, 24);

            var effect = engine.CreateWeaponEffect(_unit, _effectName, _effectName, _effectType);
            effect.PlaySetFrame(_frame);
        }
    }
}
