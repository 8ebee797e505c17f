/*
 * Owns the BattleUnits on the scenario stage, including an optional president kept in m_president.
 * Units are built through ScenarioUnitFactory, parented to the engine's battle canvas and stored
 * in insertion order. Each one gets the current color matrix when it is added, so a matrix set
 * earlier also reaches units created later. Queries filter by side and slot, and whether the
 * president is included depends on engine.shared.hasPresident. The engine is found lazily with
 * FindObjectOfType on first access.
 */
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Battle;
using Brirezo.Models;
using Or.Serialization;
using Brirezo.Components.Battle;

namespace Brirezo.Scenario
{
    public class ScenarioUnitManager
    {
        private ScenarioEngine m_engine;
        public ScenarioEngine engine
        {
            get
            {
                return m_engine != null ? m_engine : m_engine = UnityEngine.Object.FindObjectOfType<ScenarioEngine>();
            }
        }

        protected BattleUnit m_president;

        protected List<BattleUnit> m_units = new List<BattleUnit>();

        private Matrix4x4 m_colorMatrix = Matrix4x4.identity;

        public BattleUnit president
        {
            get
            {
                return m_president;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can change how units are built; Reload calls this to rebuild.
        /// </summary>
        public virtual void Create(JsonCollection unitsJson)
        {
            var factory = new ScenarioUnitFactory(engine);

            unitsJson.ForEach((unitJson) => {
                var unit = factory.CreateUnit((JsonDictionary)unitJson);

                unit.transform.SetParent(engine.battleCanvas.transform);

                AddUnit(unit);
            });
        }

        public void CreatePresident()
        {
            var factory = new ScenarioUnitFactory(engine);
            m_president = factory.CreatePresident();
            m_president.transform.SetParent(engine.battleCanvas.transform);
            AddUnit(m_president);
        }

        /// <summary>
        /// The president is taken out of the list before the destroy loop, so it survives. It is
        /// then re-added after the new units, which puts it last by index, and moved back to its
        /// start position. Only visible units are told to play idle, so dead units stay hidden.
        /// </summary>
        public void Reload(JsonCollection units)
        {
            if (m_president != null)
            {
                m_units.Remove(m_president);
            }

            m_units.ForEach((unit) => {
                UnityEngine.Object.Destroy(unit.gameObject);
            });
            m_units.Clear();

            Create(units);

            if (m_president != null)
            {
                AddUnit(m_president);
                m_president.ResetPosition();
            }

            m_units.ForEach((i) => {
                if(i.visible)
                {
                    i.PlayMotion("idle");
                }
            });
        }

        /// <summary>
        /// Resets right-side units only, and never the president.
        /// </summary>
        public void Reset()
        {
            m_units.ForEach((unit) => {
                if (unit.side == "right" && unit != m_president)
                {
                    unit.Reset();
                }
            });
        }

        public bool Contains(string side, int slot)
        {
            return m_units.Find((unit) => unit.side == side && unit.slot == slot) != null;
        }

        /// <summary>
        /// The president is left out unless engine.shared.hasPresident is true. When m_president is
        /// null the filter keeps every unit.
        /// </summary>
        public BattleUnit[] GetAll()
        {
            return engine.shared.hasPresident
                ? m_units.ToArray()
                : m_units.FindAll((unit) => unit != m_president).ToArray();
        }

        public BattleUnit[] GetAll(string side)
        {
            return engine.shared.hasPresident
                ? m_units.FindAll((unit) => unit.side == side).ToArray()
                : m_units.FindAll((unit) => unit.side == side && unit != m_president).ToArray();
        }

        /// <summary>
        /// The index follows insertion order and throws ArgumentOutOfRangeException when it is out
        /// of range.
        /// </summary>
        public BattleUnit Get(int index)
        {
            return m_units[index];
        }

        /// <summary>
        /// Returns the first match, or null when no unit has that side and slot.
        /// </summary>
        public BattleUnit Get(string side, int slot)
        {
            return m_units.Find((unit) => unit.side == side && unit.slot == slot);
        }

        public int GetIndex(BattleUnit unit)
        {
            return m_units.IndexOf(unit);
        }

        public BattleUnit GetLeader(string side="right")
        {
            return m_units.Find((unit) => unit.side == side && unit.isLeader);
        }

        public void HideUnits()
        {
            m_units.ForEach((unit) => {
                unit.FadeOut(0.3f);
            });
        }

        /// <summary>
        /// Shows a name plate for each living left-side unit on the battle overlay. Each plate is
        /// offset from the unit by +192.5 on x and -181.25 on y.
        /// </summary>
        public void ShowEnemyNames()
        {
            var showerPrefab = engine.resources.unitNameShowerPrefab;
            m_units.ForEach((unit) => {
                if (unit.side == "left" && !unit.isDeath)
                {
                    var shower = UnityEngine.Object.Instantiate(showerPrefab);
                    shower.Initialize(unit.model.cardName, (int)unit.model.attribute);

                    shower.transform.SetParent(engine.battleOverlay.transform);

                    var pos = unit.transform.position;
                    shower.transform.position = new Vector3(pos.x + 192.5f, pos.y - 181.25f);

                    shower.Play(1.5f, 0.1f);
                }
            });
        }
        
        private void AddUnit(BattleUnit unit)
        {
            unit.charaboard.animator.SetColorMatrix(m_colorMatrix);
            
            m_units.Add(unit);
        }

        /// <summary>
        /// The matrix is always stored for future AddUnit calls, even when only some slots are
        /// tinted now. With null or empty slots every unit is tinted. Otherwise only units on the
        /// given side whose slot is listed are tinted. For example, slots [1, 2] with side "left"
        /// affects just left units in slots 1 and 2, and the default side "" matches a unit only if
        /// its side is "".
        /// </summary>
        public void SetColorMatrix(Matrix4x4 matrix, List<int> slots = null, string side = "")
        {
            m_colorMatrix = matrix;

            if (slots == null || slots.Count == 0)
            {
                m_units.ForEach((i) =>
                {
                    i.charaboard.animator.SetColorMatrix(matrix);
                });
                return;
            }

            m_units.ForEach((i) =>
            {
                if (i.side == side && slots.Contains(i.slot))
                {
                    i.charaboard.animator.SetColorMatrix(matrix);
                }
            });
        }
    }
}
