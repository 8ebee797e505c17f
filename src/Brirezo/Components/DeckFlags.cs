/*
 * Builds a row of deck flags through the PrefabLayout base, marks the current one as selected and
 * reports clicks on other flags through ClickEvent. When raw deck data is given, a flag whose deck
 * has no cards is shown but can't be clicked; the cards can sit under a cards key or form a bare
 * list. Selection is kept both in m_selectedIndex and in each flag's selected property, and Select
 * keeps the two in step by clearing every flag first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;

namespace Brirezo.Components
{
    public class DeckFlags : PrefabLayout
    {
        [SerializeField] int m_selectedIndex;

        DeckFlag[] m_deckFlags;

        public event Action<DeckFlag> ClickEvent;

        public int selectedIndex
        {
            get { return m_selectedIndex; }
            // While contents is null only the index is stored; Layout later passes it to
            // Initialize as the current flag.
            set { m_selectedIndex = value; if (contents != null) { Select(value); } }
        }

        public override void Layout()
        {
            Initialize(selectedIndex, layoutCount);
        }

        public void Initialize(int current, int max, JsonCollection raws = null) {
            m_selectedIndex = current;
            Clear();
            List<DeckFlag> tmp = new List<DeckFlag>();
            for (int i = 0; i < max; i++) {
                bool isActive = true;
                if (raws != null) {
                    // Entry i of raws describes deck i.
                    JsonObject raw = raws[i];
                    JsonCollection cards = null;
                    if (raw != null) {
                        if (raw.IsDictionary && ((JsonDictionary)raw).ContainsKey("cards")) {
                            cards = (JsonCollection)raw["cards"];
                        } else if (raw.IsCollection) {
                            cards = (JsonCollection)raw;
                        }
                    }
                    // Example: a raw entry of a dictionary with an empty cards list, or an empty
                    // list, gives an inactive flag.
                    if (cards == null || cards.Count == 0) {
                        isActive = false;
                    } else {
                        isActive = true;
                    }
                }
                var content = InnerInstantiateObject();
                var deckFlag = content.GetComponent<DeckFlag>();
                deckFlag.index    = i;
                deckFlag.selected = (i == current);

                if (isActive) {
                    deckFlag.buttonUI.OnClickAsObservable().Subscribe(_ => {
                        OnClickDeckFlag(deckFlag);
                    });
                } else {
                    // Inactive flags get no click subscription and a non-interactable button.
                    deckFlag.buttonUI.interactable = false;
                }

                tmp.Add(deckFlag);
            }
            m_deckFlags = tmp.ToArray();
        }

        public void Select(int index)
        {
            Select(m_deckFlags[index]);
        }

        public void Select(DeckFlag deckFlag)
        {
            Array.ForEach(m_deckFlags, i => i.selected = false);
            deckFlag.selected = true;
            m_selectedIndex = deckFlag.index;
        }

        void OnClickDeckFlag(DeckFlag deckFlag)
        {
            // Clicking the flag that is already selected does nothing, so ClickEvent only fires on
            // a change.
            if (Array.IndexOf(m_deckFlags, deckFlag) == m_selectedIndex)
            {
                return;
            }
            Select(deckFlag);
            ClickEvent(deckFlag);
        }
    }
}
