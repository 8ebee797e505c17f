using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Helpers;
using System;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views
{
    /// <summary>
    /// Popup that shows the cost of ending every unit's rest early and hands the chosen card ids
    /// back to the caller.
    /// </summary>
    public class Event16102801WomenAllReturnAction : Brirezo.Core.Action<Event16102801WomenAllReturnView>
    {
        public class Result : ActionResult
        {
            public bool flg;
            public List<int> cardSeqIds;
            public Result (bool flg, List<int> cardSeqIds) {
                this.flg = flg;
                this.cardSeqIds = cardSeqIds;
            }
        }
        private JsonDictionary m_info;
        protected override System.Collections.IEnumerator OnViewLoad (ViewLoadEvent eventData) {

            var response = engine.rpc.ObtainResponse ();

            // The server reports cost, owned items and eligibility before anything is shown.
            yield return engine.rpc.CallWait (Brirezo.Commands.Event16102801.SkipBreakTimeCheckAll (), response);

            m_info = response.result.dictionary;
            if (m_info.ContainsKey ("error") && !string.IsNullOrEmpty ((string)m_info ["error"])) {
                // A non-empty error closes the popup after the alert, without building the cost
                // display.
                Or.DI.Container.Get<ModalService> ().OpenAlert ("休憩完了", (string)m_info["error"], OnClickConfirmButton, true, 0.8f);
                yield break;
            }
            yield return StartCoroutine(SelectType ());
            // This is set after SelectType, so a stone shortage that disabled the button there is
            // overridden by is_rest.
            view.returnButton.interactable = (bool)m_info["is_rest"];
            view.returnButton.OnClickAsObservable().Subscribe(_ => OnClickReturnButton());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ =>{
                RemoveSelf (null);
            });
        }

        private void OnClickConfirmButton () {
            RemoveSelf (null);
        }
        private IEnumerator SelectType () {
            // Item-only layout: the player holds the item and no stones are required.
            if((int)m_info["skip_item_data"].dictionary["quantity"] != 0 && (int)m_info["need_magic_stone"] == 0){
                view.item.SetActive(true);
                view.itemBreakCount.text = m_info["break_count"].ToString();
                view.itemName.text = (string)m_info["skip_item_data"].dictionary["item_name"];
                view.itemIcon.Load (ImageHelper.GetItemIconPath((int)m_info["skip_item_data"].dictionary["image_id"]), -1f, false);
                view.itemNeedCount.text = m_info["need_item_count"].ToString();
                view.itemCarryCount.text = m_info["skip_item_data"].dictionary["quantity"].ToString();
            }
            else{
                view.ssAndItem.SetActive(true);
                view.ssAndItemBreakCount.text = m_info["break_count"].ToString();
                view.ssAndItemCarryCount.text = m_info["skip_item_data"].dictionary["quantity"].ToString();
                view.ssAndItemicon.Load (ImageHelper.GetItemIconPath((int)m_info["skip_item_data"].dictionary["image_id"]), -1f, false);
                view.ssAndItemName.text = (string)m_info["skip_item_data"].dictionary["item_name"];
                view.ssAndItemNeedCount.text = m_info["need_item_count"].ToString();
                view.ssAndItemSSCarryCount.text = engine.user.resource.magic.ToString();
                view.ssAndItemSSNeedCount.text = m_info["need_magic_stone"].ToString();
                // Too few stones: the needed count turns red and confirming is blocked.
                if((int)m_info["need_magic_stone"] > engine.user.resource.magic){
                    view.ssAndItemNeed.SetActive(false);
                    view.ssAndItemCarry.SetActive(true);
                    view.ssAndItemSSNeedCount.color = Color.red;
                    view.returnButton.interactable = false;
                }
                else if((int)m_info["skip_item_data"].dictionary["quantity"] == 0){
                    view.ssAndItemNeed.SetActive(false);
                    view.ssAndItemCarry.SetActive(true);
                }
                else{
                    view.ssAndItemNeed.SetActive(true);
                    view.ssAndItemCarry.SetActive(true);
                }
                // The stone name and icon depend on the platform.
                if((int)engine.config.general.SERVICE_PLATFORM == (int)Brirezo.Types.ServicePlatform.TORVATRA){
                    view.ssAndItemSSName.text = "シャインストーン";
                    view.ssAndSsAndroidIcon.SetActive(true);
                    view.ssAndSsIosIcon.SetActive(false);
                }
                else{
                    view.ssAndItemSSName.text = "ストーン";
                    view.ssAndSsAndroidIcon.SetActive(false);
                    view.ssAndSsIosIcon.SetActive(true);
                }
            }
            yield break;
        }
        private void OnClickReturnButton () {
            StartCoroutine (SkipBreakTime ());
        }
        private IEnumerator SkipBreakTime () {
            var modal = Or.DI.Container.Get<ModalService> ();
            modal.OpenLoading ();
            var cardSeqIds = new List<int>();
            // The ids are collected before the confirm popup so the result can return them.
            foreach(JsonObject cardSeqId in m_info["card_seq_ids"].collection){
                cardSeqIds.Add((int)cardSeqId);
            }
            modal.CloseLoading ();
            dispatcher.AddPopupAction<Event16102801WomenReturnConfirmAction>(
                new Event16102801WomenReturnConfirmAction.Args ( 
					(int)m_info["need_item_count"],
					(int)m_info["need_magic_stone"],
					m_info["skip_item_data"].dictionary),
                null,
                (r) => {
                    if(r != null){
                        var result = r as Event16102801WomenReturnConfirmAction.Result;
                        // The popup closes only on a positive confirmation; cancelling leaves it
                        // open.
                        if (result.confirmed) {
                            RemoveSelf (new Event16102801WomenAllReturnAction.Result(false, cardSeqIds));                        
                        }
                    }
                },
                true,
                null
            );
            yield break;
        }
        void OnViewAdd () {
        }
    }
}
