/*
 * Fills a ListBox of CardBoxIcon objects from an array of cards and wires each icon's click to
 * OnClickIcon. It also looks icons up by cardSeqId for selecting and unselecting. Refresh rebuilds
 * the icon array and drops the current selection.
 */
using System.Collections.Generic;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Components
{
    public class CardBoxList : ListBox<CardBoxIcon>
    {
        public virtual void Initialize()
        {
            // Filterボタン
            if (null != filterButtonUI)
            {
                filterButtonUI.buttonUI.OnClickAsObservable().Subscribe(_ => OnClickFilterButton());
            }
        }

        public virtual void Refresh(Models.Card[] cards)
        {
            // The highlight may still hang under an old icon, so it is hidden and moved back under
            // the placeholder before Clear runs.
            if(null != lightUI)
            {
                lightUI.SetActive(false);
                lightUI.transform.SetParent(placeHolder.transform);
            }
            Clear();
            var icons = new List<CardBoxIcon>();
            GameObject iconObject;
            foreach (var card in cards)
            {
                iconObject = this.InnerInstantiateObject();

                var icon = iconObject.GetComponent<CardBoxIcon>();
                icon.button.OnClickAsObservable().Subscribe(_ => OnClickIcon(icon));
                icon.Initialize(card);
                icons.Add(icon);
            }
            m_icons = icons.ToArray();
            selectedIcon = null;
        }

        public virtual void Select(long cardSeqId)
        {
            // Array.Find yields null when no icon holds this cardSeqId, and that null is passed on
            // to the base Select.
            var icon = System.Array.Find(m_icons, i => i.card.cardSeqId == cardSeqId);
            Select(icon);
        }

        public virtual void UnSelect(long cardSeqId)
        {
            var icon = System.Array.Find(m_icons, i => i.card.cardSeqId == cardSeqId);
            UnSelect(icon);
        }
    }
}
