/*
 * Keeps a pooled list of AlreadyGift icons under a placeholder object, with an optional highlight
 * that follows the selected icon. Initialize hides the template icon and wires the filter button.
 * Refresh hides every pooled icon, then for each card reuses a hidden icon or clones the template,
 * and clears the selection. Clicks on icons and on the filter button are forwarded through events,
 * and Select moves the highlight onto the icon whose card_id matches.
 */
namespace Brirezo.Views.Event2015Xmas
{
    using Brirezo.Components;
    using Or.Serialization;
    using System;
    using UniRx;
    using Unit = UniRx.Unit;
    using UnityEngine;

    public class Event2015XmasCardBoxList : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_placeHolder;
        public FilterButton filterButtonUI;
        public GameObject lightUI;
        private System.Collections.Generic.List<AlreadyGift> m_icons = new System.Collections.Generic.List<AlreadyGift>();
        [SerializeField]
        public AlreadyGift m_baseIcon;
        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<AlreadyGift> ClickIconEvent = delegate { };
        public event Action<FilterButton> ClickFilterButtonEvent = delegate { };
        public void Initialize()
        {
            if (this.filterButtonUI != null)
            {
                this.filterButtonUI.buttonUI.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                    this.OnClickFilterButton();
                });
            }
            this.m_baseIcon.gameObject.SetActive(false);
        }

        public void Refresh(JsonCollection cards, Action<AlreadyGift, JsonDictionary> onInitialize)
        {
            // The highlight is moved back under the placeholder before icons are hidden, so it is
            // no longer a child of an icon that will be reused.
            if (this.lightUI != null)
            {
                this.lightUI.SetActive(false);
                this.lightUI.transform.SetParent(this.placeHolder.transform);
            }
            this.Clear();
            foreach (JsonDictionary current in cards)
            {
                // Reuses the first hidden icon. New clones join the pool, so a list that shrinks
                // and grows again keeps its instances.
                AlreadyGift gift = this.m_icons.Find(delegate (AlreadyGift i) {
                    return !i.gameObject.activeSelf;
                });
                if (gift == null)
                {
                    gift = UnityEngine.Object.Instantiate<AlreadyGift>(this.m_baseIcon);
                    this.InitializeIcon(gift);
                }
                gift.Initialize(current, false);
                gift.gameObject.SetActive(true);
                if (onInitialize != null)
                {
                    onInitialize(gift, current);
                }
            }
            this.selectedIcon = null;
        }

        public void Clear()
        {
            this.m_icons.ForEach(delegate (AlreadyGift i) {
                i.gameObject.SetActive(false);
            });
        }

        public void Select(int cardId)
        {
            // Searches every pooled icon, hidden ones included. An unmatched id clears the
            // selection and hides the highlight.
            AlreadyGift gift = this.m_icons.Find(i => ((int) i.card["card_id"]) == cardId);
            if (gift == null)
            {
                this.UnSelect();
            }
            else
            {
                this.selectedIcon = gift;
                if (this.lightUI != null)
                {
                    this.lightUI.SetActive(true);
                    this.lightUI.transform.SetParent(gift.transform);
                    this.lightUI.transform.position = gift.transform.position;
                }
            }
        }

        public void UnSelect()
        {
            this.selectedIcon = null;
            if (this.lightUI != null)
            {
                this.lightUI.SetActive(false);
            }
        }

        public void UnSelectAll()
        {
            this.UnSelect();
        }

        private void OnClickFilterButton()
        {
            this.ClickFilterButtonEvent(this.filterButtonUI);
        }

        private void OnClickIcon(AlreadyGift icon)
        {
            this.selectedIcon = icon;
            this.ClickIconEvent(icon);
        }

        /// <summary>
        /// Runs once per clone, so a reused icon keeps a single click subscription.
        /// </summary>
        private void InitializeIcon(AlreadyGift icon)
        {
            icon.button.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickIcon(icon);
            });
            icon.transform.SetParent(this.placeHolder.transform);
            this.m_icons.Add(icon);
        }

        public GameObject placeHolder
        {
            get
            {
                // Falls back to this component's own object and caches it.
                return ((this.m_placeHolder != null) ? this.m_placeHolder : (this.m_placeHolder = base.gameObject));
            }
        }

        public AlreadyGift selectedIcon { get; private set; }

        public AlreadyGift[] icons
        {
            get
            {
                // Returns a copy, so callers cannot change the pool.
                return this.m_icons.ToArray();
            }
        }
    }
}
