/*
 * Rebuilds a list of rune icons from a collection of dictionaries, wiring each icon's click to the
 * list's OnClickIcon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using Or.Serialization;
using Or.DI;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Services;

namespace Brirezo.Views.Territory {
    public class RuneBoxList : ListBox<RuneBoxIcon>
    {
        public void Initialize(JsonCollection runes)
        {
            this.Refresh(runes);
        }

        public void Refresh(JsonCollection runes)
        {
            // If there is a highlight, it is hidden and moved under the placeholder before the
            // icons are cleared and rebuilt.
            if (this.lightUI != null)
            {
                this.lightUI.SetActive(false);
                this.lightUI.transform.SetParent(this.placeHolder.transform);
            }

            this.Clear();

            List<RuneBoxIcon> newIcons = new List<RuneBoxIcon>();

            // A null collection produces an empty icon array.
            if (runes != null)
            {
                foreach (JsonDictionary item in runes)
                {
                    var icon = this.InnerInstantiateObject().GetComponent<RuneBoxIcon>();
                    // The lambda captures this iteration's own icon, so each click reports the
                    // icon that was actually pressed.
                    icon.button.OnClickAsObservable().Subscribe(_ => {
                        this.OnClickIcon(icon);
                    });
                    icon.Initialize((int)item["icon_id"], item);
                    newIcons.Add(icon);
                }
            }

            this.m_icons = newIcons.ToArray();
            // The previous selection is dropped, since its icon is no longer part of the rebuilt
            // list.
            this.selectedIcon = null;
        }
    }
}
