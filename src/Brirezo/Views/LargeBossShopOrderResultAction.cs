/*
 * Shows the outcome of a large-boss shop order. Name, quantity and icon come from the buy response
 * when there is one, or else from the ordered item and requested quantity. The category always
 * comes from the item. Each load broadcasts OnLargeBossShopConfirmed, and either button closes the
 * popup.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using Or.Serialization;

namespace Brirezo.Views
{
    public class LargeBossShopOrderResultAction : Brirezo.Core.Action<LargeBossShopOrderResultView>
    {
        public class Args : ActionArgs
        {
            public JsonDictionary item;
            /// <summary>
            /// The purchase response; a null value makes the view fall back to item and quantity.
            /// </summary>
            public JsonDictionary buy;
            public int quantity;
            public Args(JsonDictionary item, int quantity, JsonDictionary buy)
            {
                this.item = item;
                this.quantity = quantity;
                this.buy = buy;
            }
        }

        Args _args;
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;
            JsonDictionary itemDict = _args.item;
            JsonDictionary buyDict = _args.buy;

            // The server's buy record takes precedence, so its quantity is shown instead of the
            // requested one.
            if (buyDict != null)
            {
                view.itemName.text = (string)buyDict["item_name"];
                view.quantity.number = (int)buyDict["quantity"];

                view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)buyDict["image_id"]));
            }
            else
            {
                view.itemName.text = (string)itemDict["name"];
                view.quantity.number = _args.quantity;

                view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)itemDict["image_id"]));
            }

            // Category is read from the item even when buy is present, so item must not be null.
            view.category.selectedKey = (string)itemDict["type"];
            view.cancelButton.onClick.AddListener(RemoveSelf);
            view.confirmButton.onClick.AddListener(RemoveSelf);

            // Sent on every load of this result, after the view is filled.
            dispatcher.BroadcastEvent("OnLargeBossShopConfirmed");

            yield break;
        }

        void OnViewAdd()
        {

        }

        void OnViewRemove()
        {

        }
    }
}
