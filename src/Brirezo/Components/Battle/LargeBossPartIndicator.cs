/*
 * Shows one boss part's name, break marker and status icons. Initialize binds a unit model and
 * places the indicator by the slot table's display_index. It also subscribes to the model's
 * NotifyEvent, so every notification rebuilds the icons through Refresh. Reset unsubscribes and
 * clears model, and a cleared model is what LargeBossStatusIndicator.Add treats as a free
 * indicator.
 */
using System.Collections.Generic;
using System;
using Models = Brirezo.Models;
using Brirezo.Helpers;
using Or.Serialization;
using Brirezo.Components.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.Battle
{
    public class LargeBossPartIndicator : MonoBehaviour
    {
        [SerializeField] private Text m_nameUI;
        [SerializeField] private GameObject m_buffIcons;
        [SerializeField] private GameObject m_debuffIcons;
        [SerializeField] private GameObject m_statusIconLoader;
        [SerializeField] private GameObject m_breakText;

        public Models.Unit model { get; private set; }

        public void Start()
        {
            m_nameUI.text = string.Empty;
        }

        public void Initialize(Models.Unit model, JsonCollection slots)
        {
            this.model = model;
            this.model.NotifyEvent += OnNotify;
            // Slot values are stored as long in the JSON table, hence the cast before comparing
            // with model.slot; the same row supplies slot_name and display_index.
            m_nameUI.text = (string)slots.Find(i => (long)i["slot"] == model.slot)["slot_name"];
            var index = (int)slots.Find(i => (long)i["slot"] == model.slot)["display_index"];
            transform.SetSiblingIndex(index);
            Refresh(model);
        }

        public void Reset()
        {
            if (model != null)
            {
                // The break text keeps the part's last death state after the model is released.
                SetBreakText(model.isDeath);
                this.model.NotifyEvent -= OnNotify;
                this.model = null;
            }
        }

        private void OnNotify(Models.Unit model) 
        {
            Refresh(model);
        }

        public void Refresh(Models.Unit model)
        {
            SetBreakText(model.isDeath);
            ResetBuff(m_buffIcons, model.buffs);
            var debuffs = new List<string>();
            // Debuffs and bad states share one icon row, debuffs first.
            debuffs.AddRange(model.debuffs);
            debuffs.AddRange(model.badStates);
            ResetBuff(m_debuffIcons, debuffs);
        }

        private void ResetBuff(GameObject ui, List<string> buffs)
        {
            ClearBuff(ui);
            SetBuff(ui, buffs);
        }

        private void ClearBuff(GameObject ui)
        {
            var iconTags = ui.GetComponentsInChildren<Transform>();
            Array.ForEach(iconTags, i =>
            {
                // GetComponentsInChildren includes the container's own Transform, which must
                // survive; every descendant below it is destroyed.
                if (i != ui.transform)
                {
                    Destroy(i.gameObject);
                }
            });
        }

        private void SetBuff(GameObject ui, List<string> buffs)
        {
            buffs.ForEach(state => 
            {
                // One icon is instantiated per state name, in list order, as a child of the
                // container.
                var obj = Instantiate(m_statusIconLoader);
                var icon = obj.GetComponent<statusIconLoader>();
                icon.setImage(state);
                obj.transform.SetParent(ui.transform);
            });
        }

        private void SetBreakText(bool isDeath)
        {
            if (isDeath)
            {
                m_breakText.SetActive(true);
            }
            else
            {
                m_breakText.SetActive(false);
            }
        }
    }
}
