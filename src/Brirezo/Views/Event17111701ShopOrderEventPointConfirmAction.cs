/*
 * Confirmation popup for buying a quantity of an event shop item. OnViewLoad fills the view from
 * Args and picks the currency. The price key PRICE_ITEM_ID is used if present, otherwise "magic".
 * It then stores the total price and the amount held in that currency. Update compares the two
 * every frame, showing the shortage alert and disabling the order button while the total exceeds
 * the amount held. Confirming removes the popup and then raises ConfirmedEvent with the item and
 * quantity. Cancelling only removes the popup.
 */
using Brirezo.Helpers;
using Brirezo.Core;
using UnityEngine.Events;
using System.Collections;
using Or.Serialization;
using System;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17111701ShopOrderEventPointConfirmAction : Brirezo.Core.Action<Event17111701ShopOrderEventPointConfirmView>
    {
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

        /// <summary>
        /// Key of the event-item price in the item's price dictionary. It is checked before
        /// "magic".
        /// </summary>
        private const string PRICE_ITEM_ID = "40059001";

        private Args _args;

        private int _price;
        /// <summary>
        /// Amount held in the chosen currency: eventPoint for the item-id price, magic for the
        /// stone price.
        /// </summary>
        private int _hasPoint;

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
            view.cancelButton.onClick.AddListener(() => RemoveSelf());

            JsonDictionary price = (JsonDictionary)_args.item["price"];

            if (price.ContainsKey(PRICE_ITEM_ID))
            {
                view.alert_text.text = "ゼロ・メダルが足りません";
                _hasPoint = _args.eventPoint;
                // The total is the unit price times the quantity. For example, 50 × 3 = 150, which
                // is compared against eventPoint.
                _price = (int)_args.item["price"][PRICE_ITEM_ID] * _args.quantity;
                view.price.number = (int)_args.item["price"][PRICE_ITEM_ID] * _args.quantity;
                view.priceTypeSelector.SetActive(false);
            }
            else if (price.ContainsKey("magic"))
            {
                view.alert_text.text = "ストーンが足りません";
                _hasPoint = _args.magic;
                _price = (int)_args.item["price"]["magic"] * _args.quantity;
                view.price.number = (int)_args.item["price"]["magic"] * _args.quantity;
                view.priceTypeIcon.gameObject.SetActive(false);
            }

            yield break;
        }

        private void OnConfirmed()
        {
            // The popup is removed before subscribers receive the confirmed item and quantity.
            RemoveSelf();
            if (ConfirmedEvent != null) ConfirmedEvent(_args.item, _args.quantity);
        }

        void Update()
        {
            UpdatePrice ();
        }

        private void UpdatePrice()
        {
            // Holding exactly the total is enough. For example, a price of 150 with 150 held is
            // not a shortage.
            var isLack = (_price > _hasPoint);
            view.alert_text.gameObject.SetActive(isLack);
            view.orderButton.interactable = !isLack;
        }

        void OnViewAdd()
        {

        }

        void OnViewRemove()
        {

        }

    }
}
