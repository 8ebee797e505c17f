/*
 * Builds the units for a large-boss battle from a JSON list. For each entry it picks the plain
 * unit factory, a boss body or a boss part, then parents the unit under the battle canvas and adds
 * it to m_units. Create resets the engine's indicator before anything else. The two boss paths
 * each register their model with that indicator before instantiating their prefab. Every method
 * expects engine to be a LargeBossBattleEngine.
 */
using System;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Battle
{
    public class LargeBossUnitManager : UnitManager
    {
        public override void Create(JsonCollection unitsJson)
        {
            LargeBossBattleEngine engine = this.engine as LargeBossBattleEngine;
            engine.indicator.Reset();

            UnitFactory factory = new UnitFactory(engine);

            //只今所属以外の味方と相手のユニットを生成
            unitsJson.ForEach(i => {
                BattleUnit unit = null;
                // Outside boss mode every entry goes to the factory. In boss mode only side
                // "right" does; other entries become the boss body when card_id is above 0 and a
                // part otherwise, so side "left" with card_id 0 takes CreateBossPart.
                if (!engine.isBoss || (string)i["side"] == "right")
                {
                    unit = factory.CreateUnit((JsonDictionary)i);
                }
                else if ((int)i["card_id"] > 0)
                {
                    unit = CreateBossUnit((JsonDictionary)i);
                }
                else
                {
                    unit = CreateBossPart((JsonDictionary)i);
                }

                unit.transform.SetParent(engine.battleCanvas.transform);
                m_units.Add(unit);
            });
        }

        public BattleUnit CreateBossUnit(JsonDictionary raw)
        {
            LargeBossBattleEngine bossEngine = engine as LargeBossBattleEngine;

            Unit model = new Unit(raw);

            //ボスの情報を登録
            bossEngine.indicator.SetBossStatusPanel(model, bossEngine.slots);
            LargeBossBattleUnit unit = UnityEngine.Object.Instantiate(bossEngine.largeBossBattleUnitPrefab);
            unit.Initialize(this, model);

            // A body whose model is already dead is still created and added, only hidden.
            if (model.isDeath)
            {
                unit.visible = false;
            }

            return unit;
        }
        public BattleUnit CreateBossPart(JsonDictionary raw)
        {
            LargeBossBattleEngine bossEngine = engine as LargeBossBattleEngine;

            Unit model = new Unit(raw);

            //ボスの情報を登録
            bossEngine.indicator.SetBossStatusPanel(model, bossEngine.slots);
            // Parts skip the isDeath hiding that the body gets.
            LargeBossBattleUnitPart unit = UnityEngine.Object.Instantiate(bossEngine.largeBossBattleUnitPartPrefab);
            unit.Initialize(this, model);
            return unit;
        }
    }
}
