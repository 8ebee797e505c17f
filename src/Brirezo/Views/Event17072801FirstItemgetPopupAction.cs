/*
 * Shows the rewards granted for a first-time acquisition, one icon and label slot per reward.
 * OnViewLoad opens the loading modal, waits one second, fills slot i from the i-th entry of
 * first_add_items, then wires the confirm button and closes the modal. Confirming removes the
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Extensions;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;


namespace Brirezo.Views
{
    public class Event17072801FirstItemgetPopupAction : Action<Event17072801FirstItemgetPopupView>
    {
        private Event17072801FirstItemgetPopupAction.Args m_Args;
        private JsonCollection m_first_add_items;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            Container.Get<ModalService>().OpenLoading(null);

            yield return new WaitForSeconds(1f);

            this.m_Args = eventData.args as Event17072801FirstItemgetPopupAction.Args;
            this.m_first_add_items = this.m_Args.first_add_items; //取得した報酬情報


            if (this.m_first_add_items != null) {
                var items = new List<JsonDictionary>();
                items = m_first_add_items.Select((JsonObject item) => (JsonDictionary)item).ToList<JsonDictionary>();
                // Slots are indexed by reward position, so the view needs at least as many loaders
                // and labels as there are rewards. A reward missing image_id, or missing a name or
                // quantity, leaves its slot unchanged but still uses up its index.
                string[] itemImageIDs = new string[items.Count];
                string[] itemNames = new string[items.Count];
                int[] quantitys = new int[items.Count];
                int addCount = 0;
                foreach (var jsonItemA in items) {
                    //↓ここからアイテムをJSONから取得する処理
                    var jsonItemB = new JsonDictionary();
                    jsonItemB = jsonItemA;
                    if(jsonItemB.ContainsKey("image_id")){
                        itemImageIDs[addCount] = (string)jsonItemB["image_id"];
                        // image_id arrives as a string and is parsed to an int for the icon path;
                        // for example, "12" becomes 12.
                        view.ItemIconLazyLoaders[addCount].Load(ImageHelper.GetItemIconPath(int.Parse(itemImageIDs[addCount])));
                    }
                    if(jsonItemB.ContainsKey("item_name") && jsonItemB.ContainsKey("quantity")){
                        itemNames[addCount] = (string)jsonItemB["item_name"];
                        quantitys[addCount] = (int)jsonItemB["quantity"];
                        // The label shows the name, then "x" and the count; for example, "Potion
                        // x3".
                        view.text_ItemNames[addCount].text = itemNames[addCount] +" x"+quantitys[addCount].ToString();
                    }
                    //↑ここでアイテムをJSONから取得する処理
                    addCount++;
                }                
            }

            // The button is wired only after the wait and the filling, so the popup can't be
            // confirmed before its slots are set.
            view.confirmButton.onClick.AddListener(this.OnClickConfirm);
            Container.Get<ModalService>().CloseLoading(false);
        }

        private void OnClickConfirm()
        {
            this.dispatcher.RemoveAction(this);
        }

        public class Args : ActionArgs
        {
            //取得したJSONデータ格納場所
            public readonly JsonCollection first_add_items;

            public Args(JsonCollection _first_add_items)
            {
                first_add_items = _first_add_items;
            }

        }
    }
}
