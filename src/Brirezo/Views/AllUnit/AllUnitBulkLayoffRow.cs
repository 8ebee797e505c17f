/*
 * Shows one row of a bulk-layoff list: a chosen card's character icon, its equipment icons, and a
 * name popup that points at one equipment slot. Start wires the delete and equipment clicks to
 * events, then calls Clear so the row begins empty. SetCard fills the row from a CardBoxIconOption
 * and calls Select on it, and Clear calls UnSelect on it and drops the reference. The popup
 * methods find the slot whose equipment_seq_id matches the given id and turn on the arrow at that
 * same index.
 */
namespace Brirezo.Views.AllUnit
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using Brirezo.Components;
    using Brirezo.Core;
    using Brirezo.Helpers;
    using Brirezo.Commands;
    using Brirezo.Net;
    using Brirezo.Services;
    using Brirezo.Types;
    using Brirezo.Models;
    using Or;
    using Or.Serialization;

    public class AllUnitBulkLayoffRow : MonoBehaviour
    {
        #region unity serialize

        [SerializeField]
        private Button m_deleteButton;

        [SerializeField]
        private Image m_selectionMessage; 

        [SerializeField]
        private CardBoxIcon m_charaIcon;

        [SerializeField]
        private EquipBoxIcon[] m_equipIcons;

        [SerializeField]
        private GameObject m_popup;

        [SerializeField]
        private Image[] m_popupArrows;

        [SerializeField]
        private Text m_popupText;

        #endregion

        #region Public System.Action

        /// <summary>
        /// Raised with this row when the delete button is clicked; the button is only interactable
        /// while a card is set.
        /// </summary>
        public event System.Action<AllUnitBulkLayoffRow> ClickedDeleteButtonEvent;

        /// <summary>
        /// Raised with this row and the clicked icon's equipment_seq_id, and only when that icon
        /// holds equipment info.
        /// </summary>
        public event System.Action<AllUnitBulkLayoffRow, long> ClickedEquipmentEvent;

        #endregion

        #region Public Properties

        public CardBoxIconOption icon
        {
            get { return m_icon; }
        }

        public Card card
        {
            get
            {
                if (null != icon)
                {
                    return icon.card;
                }
                return null;
            }
        }

        /// <summary>
        /// True from SetCard until Clear, because Clear sets m_icon back to null.
        /// </summary>
        public bool assigned
        {
            get { return null != icon; }
        }
        #endregion

        #region private members

        /// <summary>
        /// The selected option shown in this row, or null when the row is empty.
        /// </summary>
        private CardBoxIconOption m_icon;

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            m_deleteButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    if (null != ClickedDeleteButtonEvent) ClickedDeleteButtonEvent(this);
                });

            // Builds one handler per icon, so each subscription reports the icon it was made for.
            var onClickEquipment = new System.Func<EquipBoxIcon, System.Action<UniRx.Unit>>(icon => 
                u =>
                {
                    if (null != ClickedEquipmentEvent && null != icon.equipmentInfo)
                    {
                        // equipment_seq_id is cast straight to long, so every equipment dictionary
                        // must hold that key as a long.
                        ClickedEquipmentEvent(this, (long)icon.equipmentInfo["equipment_seq_id"]);
                    }
                }
            );
            foreach (var icon in m_equipIcons)
            {
                icon.button.OnClickAsObservable().Subscribe(onClickEquipment(icon));
            }

            // Runs after the subscriptions so the row starts empty, with delete disabled, icons
            // hidden and the popup closed.
            Clear();
        }
        
        #endregion

        #region Public methods

        public void Clear()
        {
            m_deleteButton.interactable = false;
            m_selectionMessage.enabled = true;
            m_charaIcon.gameObject.SetActive(false);
            var part = 0;
            foreach (var icon in m_equipIcons)
            {
                icon.equipmentLevel.gameObject.SetActive(false);
                icon.lockIcon.SetActive(false);
                icon.setButtonInteractable(false);
                icon.gameObject.SetActive(false);
                icon.PanelEnable(false, EquipBoxIcon.OptionalPanelListParams.DISABLE_PARTS);
                part++;
            }
            HidePopup();
            // UnSelect is called before the reference is dropped so the option's selection state
            // matches the emptied row.
            if (null != m_icon)
            {
                m_icon.UnSelect();
                m_icon = null;
            }
        }
        
        /// <summary>
        /// Every equipment icon is activated with its image hidden, then slots listed in
        /// m_disable_parts get the disable panel, then each non-null equipment fills the icon at
        /// its "part" index. For example, an equipment with part 2 and icon_id 15 initializes
        /// m_equipIcons[2] with icon 15 and makes it clickable. Part values index the array
        /// directly, so each must be below m_equipIcons.Length.
        /// </summary>
        public void SetCard(CardBoxIconOption icon)
        {
            m_icon = icon;
            m_icon.Select();
            m_charaIcon.gameObject.SetActive(true);
            m_charaIcon.Initialize(card, false);
            foreach (var equipIcon in m_equipIcons)
            {
                equipIcon.gameObject.SetActive(true);
                equipIcon.image.enabled = false;
            }
            if (card.m_disable_parts != null)
            {
                foreach (int part in card.m_disable_parts)
                {
                    m_equipIcons[part].PanelEnable(true, EquipBoxIcon.OptionalPanelListParams.DISABLE_PARTS);
                }
            }
            foreach (JsonDictionary equipment in card.equipments)
            {
                if (null == equipment) continue;
                var part = (int)equipment["part"];
                var iconId = (int)equipment["icon_id"];
                m_equipIcons[part].Initialize(iconId, equipment);
                m_equipIcons[part].setButtonInteractable(true);
            }

            m_selectionMessage.enabled = false;
            m_deleteButton.interactable = true;
            HidePopup();
        }

        /// <summary>
        /// Flips the arrow of the matching slot and switches every other arrow off, then shows the
        /// popup only if an arrow is still on. Two calls with the same id turn its arrow on and
        /// then off, which hides the popup. m_popupArrows needs at least as many entries as
        /// m_equipIcons.
        /// </summary>
        public void TogglePopup(long equipmentSeqId)
        {
            for (var i = 0; i < m_equipIcons.Length; i++)
            {
                var info = m_equipIcons[i].equipmentInfo;
                if (null != info && equipmentSeqId == (long)info["equipment_seq_id"])
                {
                    m_popupText.text = (string)info["equipment_name"];
                    m_popupArrows[i].enabled = !m_popupArrows[i].enabled;
                }
                else
                {
                    m_popupArrows[i].enabled = false;
                }
            }
            m_popup.SetActive(m_popupArrows.Any(i => i.enabled));
        }

        /// <summary>
        /// Uses the same matching as TogglePopup, but forces the matching arrow on.
        /// </summary>
        public void ShowPopup(long equipmentSeqId)
        {
            for (var i = 0; i < m_equipIcons.Length; i++)
            {
                var info = m_equipIcons[i].equipmentInfo;
                if (null != info && equipmentSeqId == (long)info["equipment_seq_id"])
                {
                    m_popupText.text = (string)info["equipment_name"];
                    m_popupArrows[i].enabled = true;
                }
                else
                {
                    m_popupArrows[i].enabled = false;
                }
            }
            // If no slot matched, every arrow is off and the popup stays hidden.
            m_popup.SetActive(m_popupArrows.Any(i => i.enabled));
        }
        
        public void HidePopup()
        {
            foreach (var arrow in m_popupArrows)
            {
                arrow.enabled = false;
            }
            m_popup.SetActive(false);
        }
        #endregion
    }
}
