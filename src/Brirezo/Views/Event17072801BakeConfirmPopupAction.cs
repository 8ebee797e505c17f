/*
 * Shows a confirmation popup for placing a selected item or equipment on a grill, then sends the
 * grill request and reports its result. OnViewLoad fills the view from Args and compares the owned
 * count with the needed count to pick the enabled or disabled confirm button. A confirm press
 * starts the Bake coroutine by name. Bake waits on the RPC, keeps the response, and then hands it
 * to BakeFinalize, which broadcasts "OnBakeSet" and removes the popup. Closing removes the action
 * without sending anything.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17072801BakeConfirmPopupAction : Action<Event17072801BakeConfirmPopupView>
    {
        private Event17072801BakeConfirmPopupAction.Args m_Args;
        private JsonDictionary m_setGrillRes;
        /// <summary>
        /// Set by the first confirm press and not cleared in this class; the popup removes itself
        /// once the request completes.
        /// </summary>
        private bool m_isBaking;

        /// <summary>
        /// Compared with the integer Args.grill_type after a cast; only Item and Equipment have
        /// cases below.
        /// </summary>
        private enum GrillType{
            Item = 0,
            Equipment = 1,
            MagicStone = 2,
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_Args = eventData.args as Event17072801BakeConfirmPopupAction.Args;
            JsonDictionary _selectedItem = m_Args.selectedItem;
            JsonDictionary _check_resDict = m_Args.check_resDict;
            int image_id = 0;
            int need = 0;
            int have = 0;
            string description = string.Empty;
            string item_name = string.Empty;

            // An item's counts come from its own quantity and from item_data.need_quantity in the
            // check response. Equipment is a single piece, so have and need are both 1 and the
            // confirm button is enabled.
            switch(m_Args.grill_type){
            case (int)GrillType.Item:
                image_id = (int)_selectedItem["image_id"];
                item_name = (string)_selectedItem["item_name"];
                have = (int)_selectedItem["quantity"];
                need = (int)_check_resDict["item_data"]["need_quantity"];
                description = (string)_selectedItem["description"];
                view.text_caution_Item.SetActive(true);
                view.text_caution_Equipment.SetActive(false);
                view.ItemIconLazyLoader.Load(ImageHelper.GetItemIconPath(image_id));
                break;
            case (int)GrillType.Equipment:
                image_id = (int)_selectedItem["icon_id"];
                item_name = (string)_selectedItem["equipment_name"];
                have = 1;
                need = 1;
                description = (string)_selectedItem["description"];
                view.text_caution_Item.SetActive(false);
                view.text_caution_Equipment.SetActive(true);
                view.ItemIconLazyLoader.Load(ImageHelper.GetEquipmentIconPath(image_id));
                break;
            }

            view.text_ItemName.text = item_name;
            view.text_haveCount.text = have.ToString();
            view.text_needCount.text = need.ToString();
            view.text_maintext.text = description;

            // The need label's colour serves as the normal colour to restore; for example, have 2
            // and need 5 turns the have count red.
            Color defaultColor = view.text_needCount.color;
            if (have < need) {
                view.text_haveCount.color = Color.red;
            } else {
                view.text_haveCount.color = defaultColor;
            }

            view.closeButton.onClick.AddListener(this.OnClickClose);
            view.confirmButton.onClick.AddListener(this.OnClickConfirm);
            // When the player is short, the real button is hidden behind the inert
            // confirmButton_dis, so OnClickConfirm can't be reached.
            if (have < need)
            {
                view.confirmButton.gameObject.SetActive(false);
                view.confirmButton_dis.SetActive(true);
            }
            else
            {
                view.confirmButton.gameObject.SetActive(true);
                view.confirmButton_dis.SetActive(false);
            }
            yield break;
        }

        private void OnClickClose()
        {
            this.dispatcher.RemoveAction(this);
        }

        private void OnClickConfirm()
        {
            this.BakeInit();
        }

        /// <summary>
        /// Ignoring presses once a grill request has started keeps a second press from sending it again.
        /// </summary>
        private void BakeInit(){
            if (m_isBaking) return;
            m_isBaking = true;
            // Stopping by name first keeps at most one Bake running. The string form requires Bake
            // to be a coroutine method on this component.
            base.StopCoroutine("Bake");
            base.StartCoroutine("Bake");
        }

        private IEnumerator Bake(){
            switch(m_Args.grill_type){
            case (int)GrillType.Item:
                // With no check response, no request is sent and m_setGrillRes stays null, but
                // BakeFinalize still broadcasts and closes.
                if(m_Args.check_resDict != null){
                    var response = this.engine.rpc.ObtainResponse();
                    yield return this.engine.rpc.CallWait(Event16072901.SetGrillItem(m_Args.grill_id, m_Args.bake_itemID, m_Args.bake_quanty), response);
                    m_setGrillRes = (JsonDictionary)response.result;
                }
                break;
            case (int)GrillType.Equipment:
                if(m_Args.check_resDict != null){
                    var response = this.engine.rpc.ObtainResponse();
                    yield return this.engine.rpc.CallWait(Event16072901.SetGrillEquipment(m_Args.grill_id, m_Args.bake_itemID), response);
                    m_setGrillRes = (JsonDictionary)response.result;
                }
                break;
            default:
                // Any other grill_type ends the coroutine without BakeFinalize, so the popup stays
                // open and m_isBaking keeps ignoring presses.
                yield break;
            }
            this.BakeFinalize();
        }

        private void BakeFinalize(){
            base.StopCoroutine("Bake");
            // The broadcast goes out before RemoveSelf, so OnBakeSet listeners get the response
            // while this action is still registered.
            this.dispatcher.BroadcastEvent("OnBakeSet",this.m_setGrillRes);
            this.RemoveSelf(new Event17072801BakeConfirmPopupAction.Result());
        }

        /// <summary>
        /// selectedItem supplies the display fields. check_resDict supplies need_quantity and gates
        /// the request. The id, type, item id and quantity go into the grill RPC.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary selectedItem;
            public readonly JsonDictionary check_resDict;
            public readonly int grill_id;
            public readonly int grill_type;
            public readonly int bake_itemID;
            public readonly int bake_quanty;

            public Args(JsonDictionary _selectedItem, JsonDictionary _check_resDict, int _grill_id, int _grill_type, int _bake_itemID, int _bake_quanty)
            {
                this.selectedItem = _selectedItem;
                this.grill_id = _grill_id;
                this.grill_type = _grill_type;
                this.check_resDict = _check_resDict;
                this.bake_itemID = _bake_itemID;
                this.bake_quanty = _bake_quanty;
            }
        }

        public class Result : ActionResult
        {
            public Result()
            {
            }
        }
    }
}
