/*
 * Shows the result popup after a shop purchase: item name, quantity, category image and item icon,
 * plus a caution object only when the item type is 4. Both buttons close the popup. On load it
 * broadcasts OnEvent17113001ShopConfirmed through the dispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event17113001ShopOrderResultAction : Brirezo.Core.Action<Event17113001ShopOrderResultView>
    {
        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;

            public Args(JsonDictionary item, int quantity)
            {
                this.item = item;
                this.quantity = quantity;
            }
        }

        private Args _args = null;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

			view.itemName.text = (string)_args.item["name"];
            view.caution.SetActive(false);
            // Caution stays off unless the type is 4. The same type field is cast to int here and
            // to string for the category key below.
            if((int)_args.item["type"] == 4)
            {
                view.caution.SetActive(true);
            }
            view.quantity.number = _args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

            view.cancelButton.onClick.AddListener(RemoveSelf);
            view.confirmButton.onClick.AddListener(RemoveSelf);
            // Broadcast during load, before the user closes the popup, so listeners react as soon
            // as the result appears.
            dispatcher.BroadcastEvent("OnEvent17113001ShopConfirmed");

            yield break;
        }

        private void OnViewAdd()
        {
        }

        private void OnViewRemove()
        {
        }
    }
}
