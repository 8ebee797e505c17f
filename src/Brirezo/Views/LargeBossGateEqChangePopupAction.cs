/*
 * Drives a popup where the player picks a growth type for one large boss equipment and sends the
 * choice to the server. OnViewLoad fills the icon and name from Args.equipment, builds one
 * TypeSelectButton per entry of its growth_types list and wires every button. OnTypeSelect keeps
 * at most one type selected and enables confirm only while one is. Confirm, or the reset panel's
 * confirm, disables the buttons and runs Waiting, which sends SetEquipment with m_selectedType and
 * then closes the popup. OnViewLoad sets m_args, m_TypeSelectButtons and m_selectedType, and the
 * click handlers read them.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Commands;
using UnityEngine;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Views.Item;

using UnityEngine.UI;
using UniLinq;
using UniRx;

namespace Brirezo.Views
{
    public class LargeBossGateEqChangePopupAction : Action<LargeBossGateEqChangePopupView>
    {
        /// <summary>
        /// Set from the view load event; OnViewLoad and Waiting read equipment, equipment_id and
        /// large_boss_level from it.
        /// </summary>
        private Args m_args = null;
        private JsonCollection m_growthTypes = null;
        private int m_growthTypeCount = 0;
        private TypeSelectButton[] m_TypeSelectButtons = null;
        /// <summary>
        /// Growth type id of the selected button; 0 means none is selected, and this is the value
        /// Waiting sends to the server.
        /// </summary>
        private int m_selectedType = 0;

        public LargeBossGateEqChangePopupAction()
        {
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Starts on the main panel, with the effect and reset confirm panels hidden.
            view.MainPopup.SetActive(true);
            view.EffectPopup.SetActive(false);
            view.ResetConfirmPopup.SetActive(false);

            m_args = eventData.args as Args;

            var item_icon = view.ItemIcon.GetComponent<LargeBossListItem>();
            item_icon.SetLargeBossEquipments(m_args.equipment, false);
            view.caution_Lv0.SetActive(true);
            view.text_equipment_name.text = (string)m_args.equipment["equipment_name"];

            // Scans the keys so that growth_types is read only when it is present; each list entry
            // is expected to be a dictionary with growth_type_id and growth_type_name.
            foreach (var item in m_args.equipment)
            {
                if (item.Key == "growth_types")
                {
                    m_growthTypes = (JsonCollection)(m_args.equipment["growth_types"]);
                }
            }

            List<JsonDictionary> m_growthTypesList = new List<JsonDictionary>();

            m_growthTypesList = m_growthTypes.Select(a => (JsonDictionary)a).ToList();

            m_growthTypeCount = m_growthTypesList.Count;
            // Sized to the full list, so an entry missing its id or name leaves a null slot;
            // OnTypeSelect skips such slots.
            m_TypeSelectButtons = new TypeSelectButton[m_growthTypeCount];

            int cnt = 0;
            foreach (var _data in m_growthTypesList)
            {
                if (_data.ContainsKey("growth_type_id") && _data.ContainsKey("growth_type_name"))
                {
                    var _obj = GameObject.Instantiate(view.TypeSelectButtonsObj);
                    _obj.transform.SetParent(view.TypeSelectListRectT.transform);

                    m_TypeSelectButtons[cnt] = _obj.GetComponent<TypeSelectButton>();
                    // cnt is the button's slot in m_TypeSelectButtons, and it also advances for
                    // skipped entries, so slots stay aligned with positions in the list.
                    m_TypeSelectButtons[cnt].Init(cnt, (int)_data["growth_type_id"], (string)_data["growth_type_name"]);
                    m_TypeSelectButtons[cnt].ClickEvent += OnTypeSelect;
                    m_TypeSelectButtons[cnt].Bt.onClick.AddListener(m_TypeSelectButtons[cnt].onClick);

                    var btImagePath = Helpers.ImageHelper.GetLargeBossTypeSelectButtonSelected((string)_data["growth_type_name"]);
                    m_TypeSelectButtons[cnt].OnBtImage.Load(btImagePath);

                    var offBtImagePath = Helpers.ImageHelper.GetLargeBossTypeSelectButtonOff((string)_data["growth_type_name"]);
                    m_TypeSelectButtons[cnt].OffBtImage.Load(offBtImagePath);

                    // Every button starts off, matching m_selectedType being 0.
                    m_TypeSelectButtons[cnt].setButtonOff();
                }
                cnt++;
            }

            float _xSize = 0;
            // Each button takes 40 units (36 plus a gap of 4), and the list is shifted left by the
            // total; for 3 growth types it moves 120 units left.
            _xSize = 36f * m_growthTypeCount + 4f * m_growthTypeCount;
            view.TypeSelectListRectT.anchoredPosition3D = new Vector3(view.TypeSelectListRectT.anchoredPosition3D.x - _xSize, view.TypeSelectListRectT.anchoredPosition3D.y, view.TypeSelectListRectT.anchoredPosition3D.z);


            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());

            view.ResetConfirmButton.OnClickAsObservable().Subscribe(_ => OnResetConfirm());
            view.ResetCancelButton.OnClickAsObservable().Subscribe(_ => OnResetCancel());

            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
            // Confirm stays disabled until OnTypeSelect picks a type.
            view.confirmButton.interactable = false;

            yield break;
        }

        /// <summary>
        /// Reads the clicked button's on state before switching all buttons off, so clicking the
        /// selected button clears the selection and clicking any other button selects that one
        /// instead. _index is used directly as a slot in m_TypeSelectButtons.
        /// </summary>
        public void OnTypeSelect(int _index)
        {
            var isButtonOn = m_TypeSelectButtons[_index].getIsButtonOn();
            for (int i = 0; i < m_growthTypeCount; i++)
            {
                if (m_TypeSelectButtons[i] == null) continue;
                m_TypeSelectButtons[i].setButtonOff();
            }

            if (isButtonOn)
            {
                // 選択解除
                m_selectedType = 0;
                view.confirmButton.interactable = false;
            }
            else
            {
                // 選択
                m_TypeSelectButtons[_index].setButtonOn();
                m_selectedType = m_TypeSelectButtons[_index].getTypeID();
                view.confirmButton.interactable = true;
            }
        }

        private void OnClose()
        {
            // Disables confirm and cancel so further clicks do nothing while the popup closes.
            ButtonEnable(false);
            RemoveSelf(null);
        }

        private void OnConfirm()
        {
            ButtonEnable(false);
            StartCoroutine(Waiting());
        }

        /// <summary>
        /// Shows only the reset confirm panel; ResetConfirmWaiting re-enables confirm and cancel
        /// after half a second.
        /// </summary>
        private void ResetConfirmOpen()
        {
            view.MainPopup.SetActive(false);
            view.EffectPopup.SetActive(false);
            view.ResetConfirmPopup.SetActive(true);

            StartCoroutine(ResetConfirmWaiting());
        }

        private IEnumerator ResetConfirmWaiting()
        {
            yield return  new WaitForSeconds(0.5f);
            ButtonEnable(true);

            yield return null;
        }

        private void OnResetConfirm()
        {
            StopCoroutine("ResetConfirmWaiting");
            // Disables the main confirm and cancel buttons before the server request starts.
            ButtonEnable(false);
            StartCoroutine(Waiting());
        }

        private void OnResetCancel()
        {
            StopCoroutine("ResetConfirmWaiting");

            // Returns from the reset confirm panel to the main panel without sending anything.
            view.ResetConfirmPopup.SetActive(false);
            view.MainPopup.SetActive(true);
            view.EffectPopup.SetActive(false);
        }

        private IEnumerator Waiting()
        {
            // The response object goes to CallWait and is not read afterwards; the popup closes
            // after the request and a half-second wait.
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.LargeBoss.SetEquipment(m_args.equipment_id, m_selectedType, m_args.large_boss_level), response);
            yield return new WaitForSeconds(0.5f);

            // Closes without a result object.
            RemoveSelf();
            yield return null;
        }

        private void ButtonEnable(bool isEnable)
        {
            view.confirmButton.interactable = isEnable;
            view.cancelButton.interactable = isEnable;
        }

        /// <summary>
        /// Popup inputs: equipment must contain equipment_name and growth_types, which OnViewLoad
        /// reads.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly int equipment_id;
            public readonly int large_boss_level;

            public readonly JsonDictionary equipment;

            public Args(int equipment_id, int large_boss_level, JsonDictionary _equipment)
            {
                this.equipment_id = equipment_id;
                this.large_boss_level = large_boss_level;
                equipment = _equipment;
            }
        }

        /// <summary>
        /// Closes with a null result, like OnClose, but without disabling the buttons.
        /// </summary>
        public void OnLWFPXPlayEndAction(string MovieClipName = "")
        {
            RemoveSelf(null);
        }
    }
}
