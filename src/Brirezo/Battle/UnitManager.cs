/*
 * Owns the list of BattleUnit objects in a battle. It creates them from JSON through UnitFactory
 * under the battle canvas and can add a president unit. It answers lookups by list index, by side
 * and slot, by side, or for a side's leader. The list position is the index that Get(int) and
 * GetIndex use, and that damage commands resolve through `chara`. The last colour matrix set is
 * stored and applied to each unit as it is added. The president is left out of GetAll while
 * engine.shared.hasPresident is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Brirezo.Battle
{
    public class UnitManager
    {
        private BattleEngine m_engine;
        /// <summary>
        /// The order of this list sets the unit indices that commands refer to.
        /// </summary>
        protected List<BattleUnit> m_units = new List<BattleUnit>();
        protected BattleUnit m_president;
        /// <summary>
        /// Stored so that units added later, for example by Reload, get the same colour matrix as
        /// the existing ones.
        /// </summary>
        private Matrix4x4 m_colorMatrix = Matrix4x4.identity;

        public BattleEngine engine
        {
            get
            {
                if (m_engine != null) return m_engine;
                return m_engine = MonoBehaviour.FindObjectOfType<BattleEngine>();
            }
        }
        public BattleUnit president { get { return m_president; } }


        public virtual void Create(Or.Serialization.JsonCollection unitsJson)
        {
            engine.indicator.Reset();

            var factory = new UnitFactory(engine);
            // Units are added in JSON order, so the nth entry gets index n.
            unitsJson.ForEach(unitJson =>
            {
                var unit = factory.CreateUnit((Or.Serialization.JsonDictionary)unitJson);
                unit.transform.SetParent(engine.battleCanvas.transform);
                AddUnit(unit);
            });
        }

        public void CreatePresident()
        {
            var factory = new UnitFactory(engine);
            // The president is added after any units already in the list, so its index depends on
            // when this is called.
            m_president = factory.CreatePresident();
            m_president.transform.SetParent(engine.battleCanvas.transform);
            AddUnit(m_president);
        }

        public void Reload(Or.Serialization.JsonCollection units)
        {
            // The president is taken out first so the destroy loop spares it, and it is added back
            // after the new units, which puts its index last.
            if(m_president != null)
            {
                m_units.Remove(m_president);
            }

            m_units.ForEach(unit =>
            {
                MonoBehaviour.Destroy(unit.gameObject);
            });
            m_units.Clear();

            Create(units);

            if(m_president != null)
            {
                AddUnit(m_president);
                m_president.ResetPosition();
            }
            // Only visible units return to idle after a reload.
            m_units.ForEach(i =>
            {
                if (i.visible)
                {
                    i.PlayMotion("idle");
                }
            });
        }

        public void Reset()
        {
            m_units.ForEach(unit =>
            {
                // Only right-side units other than the president are reset.
                if(unit.side == "right" && unit != m_president)
                {
                    unit.Reset();
                }
            });
        }

        public bool Contains(string side, int slot)
        {
            return m_units.Find(unit => {
                return unit.side == side && unit.slot == slot;
            }) != null;
        }

        public BattleUnit[] GetAll()
        {
            if (!engine.shared.hasPresident)
            {
                // With hasPresident false the president is filtered out, though it stays in the
                // list and keeps its index.
                return m_units.FindAll(unit => unit != m_president).ToArray();
            }
            return m_units.ToArray();
        }

        public BattleUnit[] GetAll(string side)
        {
            if (!engine.shared.hasPresident)
            {
                return m_units.FindAll(unit => unit.side == side && unit != m_president).ToArray();
            }
            return m_units.FindAll(unit => unit.side == side).ToArray();
        }

        public BattleUnit Get(int index)
        {
            // A plain list index, so an index outside the list throws ArgumentOutOfRangeException.
            return m_units[index];
        }

        public BattleUnit Get(string side, int slot)
        {
            // Returns the first match in list order, or null when that slot is empty.
            return m_units.Find(unit => {
                return unit.side == side &&
                    unit.slot == slot;
            });
        }

        public int GetIndex(BattleUnit unit)
        {
            return m_units.IndexOf(unit);
        }

        public BattleUnit GetLeader(string side = "right")
        {
            // Defaults to the right side and returns null when that side has no leader.
            return m_units.Find(unit => unit.side == side && unit.isLeader);
        }

        public void HideUnits()
        {
            m_units.ForEach(unit => unit.FadeOut(0.3f));
        }

        public void ShowEnemyNames()
        {
            Components.Battle.UnitNameShower prefab = engine.resources.unitNameShowerPrefab;

            m_units.ForEach(unit =>
            {
                // Name labels are shown only for living left-side units; each one is placed on the
                // overlay at a fixed offset from the unit.
                if (unit.side == "left" && !unit.isDeath)
                {
                    var nameShower = GameObject.Instantiate(prefab);

                    nameShower.Initialize(unit.model.cardName, (int)unit.model.attribute);
                    nameShower.transform.SetParent(engine.battleOverlay.transform);

                    var unitPos = unit.transform.position;
                    nameShower.transform.position = new Vector3(unitPos.x + 192.5f, unitPos.y - 181.25f);

                    nameShower.Play(1.5f, 0.1f);
                }
            });
        }

        private void AddUnit(BattleUnit unit)
        {
            unit.charaboard.animator.SetColorMatrix(m_colorMatrix);
            m_units.Add(unit);
        }

        public void SetColorMatrix(Matrix4x4 matrix, List<int> slots = null, string side = "")
        {
            // The matrix is stored even when only some slots are targeted, so units added later
            // get it in full.
            m_colorMatrix = matrix;

            // A null or empty slot list applies the matrix to every unit on both sides.
            if (slots == null || slots.Count == 0)
            {
                m_units.ForEach(i =>
                {
                    i.charaboard.animator.SetColorMatrix(matrix);
                });
            }
            else
            {
                m_units.ForEach(i =>
                {
                    // Side and slot must both match; with the default empty side, only units whose
                    // side is empty match.
                    if (i.side == side && slots.Contains(i.slot))
                    {
                        i.charaboard.animator.SetColorMatrix(matrix);
                    }
                });
            }
        }
    }
}
