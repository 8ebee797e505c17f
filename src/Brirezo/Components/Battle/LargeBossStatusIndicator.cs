/*
 * Collects the boss status panel: the leader model goes to the single unit indicator, and each
 * other part takes the first part indicator with no model. Reset frees all of them, so it has to
 * run before a new set of models is added.
 */
using System;
using Brirezo.Components;
using Brirezo.Components.Battle;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UniRx;
using UnityEngine;
using Unit = Brirezo.Models.Unit;

namespace Brirezo.Components.Battle
{
    [RequireComponent(typeof(CanvasGroup))]
    public class LargeBossStatusIndicator : MonoBehaviour
    {
        private CanvasGroup m_group;

        private CanvasGroup group
        {
            get { return m_group != null ? m_group : m_group = GetComponent<CanvasGroup>(); }
        }

        [SerializeField] private LargeBossUnitIndicator m_unit;
        [SerializeField] private LargeBossPartIndicator[] m_parts;

        public bool visible
        {
            // Visibility is only the CanvasGroup alpha, 1 or 0; interaction flags are left as they
            // are.
            get { return group.alpha > 0; }
            set { group.alpha = value ? 1 : 0; }
        }

        public void Reset()
        {
            m_unit.Reset();
            Array.ForEach(m_parts, i => i.Reset());
        }

        public void Add(Models.Unit model, JsonCollection slots)
        {
            if (model.leader)
            {
                m_unit.Initialize(model, slots);
            }
            else
            {
                var part = Array.Find(m_parts, i => i.model == null);
                part.Initialize(model, slots);
            }
        }
    }
}
