/*
 * Shows the state of one bound unit: face icon, slot name, life gauge, a grey look on death, and
 * rows of buff and debuff icons. Initialize binds a model and subscribes to its NotifyEvent, so
 * each notification re-runs Refresh. Reset removes that subscription and blanks the panel.
 * Initialize does not unsubscribe a previous model, so Reset must come before binding another one.
 * Refresh rebuilds both icon rows from scratch every time.
 */
using System;
using System.Collections.Generic;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

// 選択中のユニット情報
namespace Brirezo.Components.Battle
{
    public class LargeBossUnitIndicator : MonoBehaviour
    {
        [SerializeField] Image m_faceIcon;
        [SerializeField] ImageLazyLoader m_loader;
        [SerializeField] Image m_frame;
        [SerializeField] Image m_deathImage;
        [SerializeField] Slider m_gauge;
        [SerializeField] Text m_nameUI;

        [SerializeField] GameObject m_buffIcons;
        [SerializeField] GameObject m_debuffIcons;
        [SerializeField] GameObject m_statusIconLoader;

        [SerializeField] Sprite m_emptyFaceImage;

        /// <summary>
        /// Set by Initialize, null again after Reset.
        /// </summary>
        public Models.Unit model { get; private set; }

        public void Start()
        {
            m_nameUI.text = string.Empty;
        }

        public void Initialize(Models.Unit model, JsonCollection slots)
        {
            this.model = model;
            this.model.NotifyEvent += OnNotify;
            m_loader.Load(ImageHelper.GetCharaIconPath((int)model.cardId), -1f, false);
            // The name comes from the slots entry whose "slot" value, read as long, equals the
            // model's slot.
            m_nameUI.text = (string)slots.Find(i => (long)i["slot"] == model.slot)["slot_name"];

            // Index 0 makes this the first sibling, so later UI siblings draw over it.
            transform.SetSiblingIndex(0);

            Refresh(model);
        }

        public void Reset()
        {
            // Revive runs even when nothing is bound, so a grey death look never survives a Reset.
            Revive();

            if (model != null)
            {
                m_faceIcon.sprite = m_emptyFaceImage;
                m_gauge.value = 0;
                model.NotifyEvent -= OnNotify;
                model = null;
            }
        }

        void OnNotify(Models.Unit model)
        {
            Refresh(model);
        }

        public void Refresh(Models.Unit model)
        {
            // Both sides are cast to float so the division isn't integer: nowLife 30 and maxLife
            // 120 give 0.25, not 0. A maxLife of 0 gives infinity or NaN instead of an exception.
            float value = (float)(model.nowLife) / (float)(model.maxLife);
            m_gauge.value = value;

            if (model.isDeath)
            {
                // 瀕死演出
                Death();
            }
            else
            {
                // 戻す
                Revive();
            }

            ResetBuff(m_buffIcons, model.buffs);

            // Debuffs and bad states share one row, debuffs first.
            List<string> states = new List<string>();
            states.AddRange(model.debuffs);
            states.AddRange(model.badStates);
            ResetBuff(m_debuffIcons, states);
        }

        void Death()
        {
            if (m_deathImage != null)
            {
                m_deathImage.enabled = true;
            }

            m_faceIcon.color = new Color(0.6f, 0.6f, 0.6f);
            m_frame.color = new Color(0.6f, 0.6f, 0.6f);
        }

        void Revive()
        {
            if (m_deathImage != null)
            {
                m_deathImage.enabled = false;
            }

            m_faceIcon.color = Color.white;
            m_frame.color = Color.white;
        }

        void ResetBuff(GameObject ui, List<string> buffs)
        {
            ClearBuff(ui);
            SetBuff(ui, buffs);
        }

        void ClearBuff(GameObject ui)
        {
            Transform[] transforms = ui.GetComponentsInChildren<Transform>();

            Array.ForEach(transforms, i =>
            {
                if (i != ui.transform) UnityEngine.Object.Destroy(i.gameObject);
            });
        }

        void SetBuff(GameObject ui, List<string> buffs)
        {
            buffs.ForEach(state =>
            {
                // One prefab copy per state string, added in list order under the row.
                GameObject icon = UnityEngine.Object.Instantiate(m_statusIconLoader);
                statusIconLoader loader = icon.GetComponent<statusIconLoader>();
                loader.setImage(state);
                icon.transform.SetParent(ui.transform);
            });
        }
    }
}
