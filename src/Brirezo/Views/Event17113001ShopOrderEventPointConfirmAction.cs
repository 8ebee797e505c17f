/*
 * Confirmation popup for buying a shop item with either an event point item or the magic resource.
 * OnViewLoad fills the view from the item's JSON and picks the currency; the PRICE_ITEM_ID key in
 * the price dictionary is checked before magic. It stores the total cost and the amount held, and
 * Update compares them every frame to show the shortage message and disable the order button.
 * Confirming removes the popup and then raises ConfirmedEvent with the item and quantity.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class Event17113001ShopOrderEventPointConfirmAction : Brirezo.Core.Action<Event17113001ShopOrderEventPointConfirmView>
    {
        /// <summary>
        /// quantity is the number of units ordered. eventPoint and magic are the amounts the player
        /// holds of each currency, as passed in by the shop popup.
        /// </summary>
        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public int eventPoint;
            public int magic;

            public Args(JsonDictionary item, int quantity, int eventPoint, int magic)
            {
                this.item = item;
                this.quantity = quantity;
                this.eventPoint = eventPoint;
                this.magic = magic;
            }
        }

        private const string PRICE_ITEM_ID = "40058001";

        private Args _args = null;
        /// <summary>
        /// Total cost for the ordered quantity in the chosen currency, compared against _hasPoint.
        /// If the price has neither key, both stay 0 and the order button stays enabled.
        /// </summary>
        private int _price = 0;
        private int _hasPoint = 0;

        public event System.Action<JsonDictionary, int> ConfirmedEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = _args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];

            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(RemoveSelf);

            JsonDictionary price = (JsonDictionary)_args.item["price"];
            if (price.ContainsKey(PRICE_ITEM_ID))
            {
                _hasPoint = (int)_args.eventPoint;
                // Unit price times quantity: 30 per unit and 3 units gives 90.
                _price = (int)_args.item["price"][PRICE_ITEM_ID] * _args.quantity;
                view.alert_text.text = "ノゲノラ・メダルが足りません";
                view.price.number = (int)_args.item["price"][PRICE_ITEM_ID] * _args.quantity;
                view.priceTypeSelector.SetActive(false);       // event_price ショップ内では表示しないことに
            }
            else if (price.ContainsKey("magic"))
            {
                view.alert_text.text = "ストーンが足りません";
                _hasPoint = (int)_args.magic;
                _price = (int)_args.item["price"]["magic"] * _args.quantity;
                view.price.number = (int)_args.item["price"]["magic"] * _args.quantity;
                view.priceTypeIcon.gameObject.SetActive(false); // magic アイコンなしで表示する。
            }

            yield break;
        }

        private void OnConfirmed()
        {
            // The popup is removed first. ConfirmedEvent is raised only if a listener is attached,
            // such as the shop popup handler that starts the Buy call.
            RemoveSelf(null);
            if (ConfirmedEvent != null)
            {
                ConfirmedEvent((JsonDictionary)_args.item, _args.quantity);
            }
        }

        private void Update()
        {
            UpdatePrice();
        }

        private void UpdatePrice()
        {
            // Short only when the cost exceeds the holding. A cost of 90 with exactly 90 held
            // keeps the order button enabled.
            bool flag = _price > _hasPoint;

            view.alert_text.gameObject.SetActive(flag);
            view.orderButton.interactable = !flag;
        }

        private void OnViewAdd()
        {
        }

        private void OnViewRemove()
        {
        }
    }
}
