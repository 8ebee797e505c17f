/*
 * Drives the equipment tab of a unit screen: four slot icons show what the selected card wears, a
 * change list shows equipment that could replace the selected slot, and two buttons equip or
 * unequip through RPC calls. SetCard fills the slots from the card and fetches the available
 * equipment asynchronously into m_equipments. Selecting a slot filters that collection by part
 * into the change list. m_selectedCurrentIcon and m_selectedChangeIcon hold the two selections,
 * and UpdateButtonState turns them into button interactability. Each successful change feeds the
 * server result back through OnDoneChangeEquip, which re-runs SetCard to rebuild the whole tab.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Net;

using UniRx;
using UniLinq;
using System.Collections;
using System.Collections.Generic;

namespace Brirezo.Views
{
    public class AllUnitEquipTabActoin : Action<AllUnitEquipTabView>, IAllUnitTabAction
    {

        /// <summary>
        /// Card currently shown. It is null while no card is set, and the refresh paths briefly
        /// clear it so that SetCard does not skip the same card.
        /// </summary>
        private Card m_card;
        /// <summary>
        /// Equipment the server reports as available for m_card. SetCard sets it to null and it
        /// stays null until the GetAvailableEquipments reply arrives; during that time
        /// SetChangeList shows an empty list.
        /// </summary>
        private JsonCollection m_equipments;

        private EquipBoxIcon m_selectedCurrentIcon;
        private EquipBoxIcon m_selectedChangeIcon;

        /// <summary>
        /// Index of the selected slot in m_currentIcons, 0 to 3, read as an EquipmentType.
        /// OnClickChangeButton compares it with HENGEN to choose the costume popup over a direct
        /// equip.
        /// </summary>
        private int m_EquipmentType;

        /// <summary>
        /// The four slot icons, created once in OnViewAdd. A slot's index equals the equipment part
        /// it shows, so slot 2 holds the ACCESSORY part.
        /// </summary>
        private EquipBoxIcon[] m_currentIcons = null;

        /// <summary>
        /// Holds the change and remove button subscriptions, so OnViewAdd can dispose the previous
        /// pair before it subscribes again.
        /// </summary>
        private CompositeDisposable m_buttonSubscriptions = new CompositeDisposable();

        public event AllUnitAction.OnRemovedCardsDelegate RemovedCardsEvent;
        public event AllUnitAction.OnUpdatedCardDelegate UpdatedCardEvent;

        /// <summary>
        /// Values line up with the part numbers in equipment records and with the slot indices. ALL
        /// makes SetChangeList skip the part filter.
        /// </summary>
        private enum EquipmentType
        {
            WEAPON,
            ARMOR,
            ACCESSORY,
            HENGEN,
            ALL,
        }
        void OnViewAdd()
        {
            // Removing the handler before adding it keeps a single handler even when OnViewAdd
            // runs more than once.
            this.view.changeList.ClickIconEvent -= OnClickChangeListIcon;
            this.view.changeList.ClickIconEvent += OnClickChangeListIcon;
            // The slots are built only on the first OnViewAdd; later calls reuse them.
            if (m_currentIcons == null)
            {
                m_currentIcons = new EquipBoxIcon[4];
                for (int i = 0; i < m_currentIcons.Length; ++i)
                {
                    GameObject clone = GameObject.Instantiate(this.view.EquipBoxIconObj) as GameObject;
                    clone.transform.SetParent(this.view.EquipBoxIconRoot);
                    m_currentIcons[i] = clone.GetComponent<EquipBoxIcon>();
                    m_currentIcons[i].SelectEvent += OnEquipBoxIconSelect;
                    m_currentIcons[i].selectedGrow.SetActive(false);
                    // Each icon gets its part index. OnEquipBoxIconSelect treats the id it
                    // receives as an index into m_currentIcons.
                    m_currentIcons[i].setEquipmentPart(i);
                    m_currentIcons[i].setOnClickListener(true);

                }
            }
            // CompositeDisposable.Clear disposes the earlier subscriptions, so each button runs
            // its handler once per click.
            m_buttonSubscriptions.Clear();
            this.view.changeButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickChangeButton();
                    }).AddTo(m_buttonSubscriptions);
            this.view.removeButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickRemoveButton();
                    }).AddTo(m_buttonSubscriptions);
        }
        public void OnEquipBoxIconSelect(int _id)
        {
            OnClickCurrentIcon(m_currentIcons[_id]);
        }
        public void SetCard(Card card)
        {
            // A null card hides every panel and button and empties the slots. The null check on
            // m_currentIcons covers a call made before OnViewAdd has built them.
            if (card == null)
            {
                m_card = null;
                view.changeList.gameObject.SetActive(false);
                this.view.changeButton.gameObject.SetActive(false);
                this.view.removeButton.gameObject.SetActive(false);
                this.view.changeStatusPanel.gameObject.SetActive(false);
                this.view.currentStatusPanel.gameObject.SetActive(false);
                if (null != m_currentIcons)
                {
                    UnSelectCurrentIcons();
                    foreach (EquipBoxIcon icon in m_currentIcons)
                    {
                        icon.Clear();
                    }
                }
                return;
            }
            // Setting the same card again does nothing. The refresh methods clear m_card first to
            // get past this check.
            if ((card == m_card)) { return; }

            view.changeList.gameObject.SetActive(true);
            this.view.changeButton.gameObject.SetActive(true);
            this.view.removeButton.gameObject.SetActive(true);
            this.view.changeStatusPanel.gameObject.SetActive(true);
            this.view.currentStatusPanel.gameObject.SetActive(true);

            m_card = card;
            // Dropping the old list stops the change list from offering another card's items
            // before the new reply arrives.
            m_equipments = null;
            ClearCurrentIcons();
            UpdateButtonState();

            if (m_card == null) { return; }

            // m_card.equipments holds one record per worn item, and each record's part picks its
            // slot.
            SetCurrentIcons(m_card.equipments);

            var modal = Container.Get<ModalService>();
            // The loading modal stays open until the GetAvailableEquipments reply closes it.
            modal.OpenLoading();

            if (m_currentIcons != null)
            {
                foreach (EquipBoxIcon icon in m_currentIcons)
                {
                    icon.setButtonInteractable(true);
                    icon.PanelEnable(false, EquipBoxIcon.OptionalPanelListParams.DISABLE_PARTS);
                }
                // Parts listed in m_disable_parts are made non-interactive and show the
                // DISABLE_PARTS panel. For example, a list of {3} blocks only the HENGEN slot.
                if (card.m_disable_parts != null)
                {
                    foreach (int icon_part in card.m_disable_parts)
                    {
                        m_currentIcons[icon_part].setButtonInteractable(false);
                        m_currentIcons[icon_part].PanelEnable(true, EquipBoxIcon.OptionalPanelListParams.DISABLE_PARTS);
                    }
                }
            }

            engine.rpc.Call(EquipmentBox.GetAvailableEquipments(card.cardSeqId), (JsonObject r) =>
                {
                    this.m_equipments = (JsonCollection)r;
                    modal.CloseLoading(false);
                });
        }

        void OnClickCurrentIcon(EquipBoxIcon icon)
        {
            SelectCurrentIcon(icon);
            Container.Get<TutorialService>().OnClick();
        }

        void SetCurrentIcons(JsonCollection equipments)
        {
            foreach (JsonDictionary i in equipments)
            {
                // The part value indexes the slot directly, so it must be in the range 0 to 3.
                EquipBoxIcon icon = m_currentIcons[(int)i["part"]];
                icon.image.color = Color.white;
                icon.Initialize((int)i["icon_id"], i);
            }
            // Filling the slots resets the selection, which also empties the change list.
            UnSelectCurrentIcons();
        }

        void ClearCurrentIcons()
        {
            UnSelectCurrentIcons();

            foreach (EquipBoxIcon icon in m_currentIcons)
            {
                icon.Clear();
            }
        }
        void AllUnSelectGrow()
        {
            if (null != m_currentIcons)
            {
                foreach (EquipBoxIcon i in m_currentIcons)
                {
                    i.selectedGrow.SetActive(false);
                }
            }
        }
        void UnSelectCurrentIcons()
        {
            AllUnSelectGrow();
            m_selectedCurrentIcon = null;

            this.view.currentStatusPanel.gameObject.SetActive(false);
            ClearChangeList();
        }

        /// <summary>
        /// Clicking the slot that is already selected turns the selection off.
        /// </summary>
        void SelectCurrentIcon(EquipBoxIcon icon)
        {
            if (icon == m_selectedCurrentIcon)
            {
                icon = null;
            }
            m_selectedCurrentIcon = icon;

            if (null == m_selectedCurrentIcon)
            {
                UnSelectCurrentIcons();
            }
            else
            {
                AllUnSelectGrow();
                icon.selectedGrow.SetActive(true);
                // An empty slot has no equipmentInfo. The current status panel is hidden, but the
                // change list is still filled for that part.
                if (icon.equipmentInfo != null)
                {
                    view.currentStatusPanel.gameObject.SetActive(true);
                    this.view.currentStatusPanel.SetParams(icon.equipmentInfo);
                }
                else
                {
                    view.currentStatusPanel.gameObject.SetActive(false);
                }

                m_EquipmentType = new List<EquipBoxIcon>(m_currentIcons).IndexOf(icon);  // Array.IndexOfは使えない
                SetChangeList((EquipmentType)m_EquipmentType);
            }

            UpdateButtonState();
        }
        void OnClickChangeListIcon(EquipBoxIcon icon)
        {
            SelectChangeListIcon(icon);
            Container.Get<TutorialService>().OnClick();
        }

        /// <summary>
        /// The change list tracks its own selectedIcon. When it still equals the stored selection,
        /// it is unselected, so a second click on the same item clears it. A null argument from
        /// UnSelectChangeListIcon takes the same path.
        /// </summary>
        void SelectChangeListIcon(EquipBoxIcon icon)
        {
            if (view.changeList.selectedIcon == m_selectedChangeIcon)
            {
                view.changeList.UnSelect(view.changeList.selectedIcon);
            }
            m_selectedChangeIcon = view.changeList.selectedIcon;
            if (null == m_selectedChangeIcon)
            {
                this.view.changeStatusPanel.gameObject.SetActive(false);
            }
            else
            {
                view.changeList.Select(icon);
                this.view.changeStatusPanel.gameObject.SetActive(true);
                this.view.changeStatusPanel.SetParams(this.m_selectedChangeIcon.equipmentInfo);
            }

            UpdateButtonState();
        }

        void UnSelectChangeListIcon()
        {
            SelectChangeListIcon(null);
        }

        void OnClickChangeButton()
        {
            // Both a slot and a replacement must be selected; UpdateButtonState keeps the button
            // disabled otherwise.
            if ((null == m_selectedCurrentIcon) || (null == m_selectedChangeIcon)) { return; }

            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            // Slot 3, HENGEN, goes through the costume change popup, and the loading modal closes
            // before the popup opens. A null popup result leaves everything unchanged.
            if (m_EquipmentType == (int)EquipmentType.HENGEN)
            {
                modal.CloseLoading(false);
                dispatcher.AddPopupAction<AllUnitCostumeChangeAction>(new AllUnitCostumeChangeAction.Args(m_card,
                            m_selectedChangeIcon.equipmentInfo, (long)m_selectedChangeIcon.equipmentInfo["equipment_seq_id"]), null,
                            r =>
                            {
                                if (r == null) { return; }

                                var tmpResult = r as AllUnitCostumeChangeAction.Result;
                                // On a non-null result, the voice coroutine starts and the tab
                                // refreshes from the result.
                                if (tmpResult.result != null)
                                {
                                    modal.OpenLoading();
                                    StartCoroutine(this.LoadAndPlayCostumeChangeVoice());
                                    this.OnDoneChangeEquip(tmpResult.result);
                                    modal.CloseLoading(false);
                                }
                            }, true);
            }
            else
            {
                // Other parts are equipped directly with the chosen item's equipment_seq_id.
                long[] args = { (long)(m_selectedChangeIcon.equipmentInfo["equipment_seq_id"]) };
                engine.rpc.Call(CardBox.Equip(m_card.cardSeqId, args), (JsonObject r) =>
                {
                    OnDoneChangeEquip((JsonDictionary)r);
                    modal.CloseLoading(false);
                });
            }
            // The tutorial is notified as soon as the request starts, before any response arrives.
            Container.Get<TutorialService>().OnClick();
        }
        IEnumerator LoadAndPlayCostumeChangeVoice()
        {
            // Waits until the card's voice clip is loaded, then stops any playing voice and plays
            // the clip.
            yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[] { (int)m_card.cardId }, new string[] { "v026" });
            Container.Get<SoundService>().Voice.Stop();
            Container.Get<SoundService>().Voice.Play((int)m_card.cardId, "v026", true);
            yield break;
        }

        /// <summary>
        /// Clearing m_card before SetCard forces a full reload of the slots and the available
        /// equipment for the same card. Both selections and the change list are then reset.
        /// </summary>
        void OnGlobalEquipmentSold()
        {
            var card = m_card;
            m_card = null;
            SetCard(card);
            UpdateButtonState();
            if (null == m_selectedCurrentIcon)
            {
                UnSelectCurrentIcons();
            }
            SelectChangeListIcon(null);
            ClearChangeList();
        }

        /// <summary>
        /// Same refresh as OnGlobalEquipmentSold.
        /// </summary>
        void OnGlobalEquipmentLock()
        {
            var card = m_card;
            m_card = null;
            SetCard(card);
            UpdateButtonState();
            if (null == m_selectedCurrentIcon)
            {
                UnSelectCurrentIcons();
            }
            SelectChangeListIcon(null);
            ClearChangeList();
        }

        /// <summary>
        /// Same refresh as OnGlobalEquipmentSold.
        /// </summary>
        void OnGlobalEquipmentUnlock()
        {
            var card = m_card;
            m_card = null;
            SetCard(card);
            UpdateButtonState();
            if (null == m_selectedCurrentIcon)
            {
                UnSelectCurrentIcons();
            }
            SelectChangeListIcon(null);
            ClearChangeList();
        }

        void OnClickRemoveButton()
        {
            // Only a selected slot is needed here. UpdateButtonState disables the remove button
            // for empty slots and for part 0.
            if (null == m_selectedCurrentIcon) { return; }
            var modal = Container.Get<ModalService>();
            long[] args = { (long)m_selectedCurrentIcon.equipmentInfo["equipment_seq_id"] };
            //ロード開始
            modal.OpenLoading();

            //解除メソッド
            engine.rpc.Call(CardBox.Unequip(m_card.cardSeqId, args), (JsonObject r) =>
            {
                OnDoneChangeEquip((JsonDictionary)r);
                modal.CloseLoading(false);
            });
        }

        /// <summary>
        /// card.Update applies the server result, then SetCard rebuilds the tab. m_card is cleared
        /// first so the same-card check in SetCard does not stop the rebuild.
        /// </summary>
        void OnDoneChangeEquip(JsonDictionary result)
        {
            var card = m_card;
            m_card = null;
            card.Update(result);
            SetCard(card);
            UpdateButtonState();

            Container.Get<TutorialService>().OnCheckPoint();
        }

        /// <summary>
        /// Clears the replacement selection and empties the list, and hides its status panel.
        /// </summary>
        void ClearChangeList()
        {
            m_selectedChangeIcon = null;
            this.view.changeList.Refresh(null);
            this.view.changeStatusPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The change list is rebuilt from scratch on each slot selection. It stays empty while
        /// m_equipments is still loading.
        /// </summary>
        void SetChangeList(EquipmentType type) //表示リストの形成
        {
            ClearChangeList();
            if (m_equipments == null) { return; }

            // Items the card already wears are excluded by equipment_seq_id. Example: worn ids are
            // 10 and 12, and available items are 10, 11 (part 1), 12 and 13 (part 2). Excluding
            // the worn ids leaves 11 and 13; type ARMOR then keeps only 11.
            var equipmentSeqIds = m_card.equipments.Select(i => (long)i["equipment_seq_id"]).ToArray();
            var list = m_equipments.Where(i => !equipmentSeqIds.Contains((long)i["equipment_seq_id"])).ToList();

            if (type != EquipmentType.ALL)
            {
                list = list.Where(i => (int)type == (int)i["part"]).ToList();
            }

            view.changeList.Initialize(new JsonCollection(list));
        }

        void UpdateButtonState()
        {
            this.view.changeButton.interactable = (null != m_selectedCurrentIcon && null != m_selectedChangeIcon);
            // Removal needs a filled slot whose part is not 0. With the WEAPON slot selected, the
            // button stays disabled.
            this.view.removeButton.interactable = (null != m_selectedCurrentIcon && null != m_selectedCurrentIcon.equipmentInfo && (int)m_selectedCurrentIcon.equipmentInfo["part"] != 0);
        }
    }
}
