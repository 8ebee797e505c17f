/*
 * Confirmation popup for buying a shop entry with event points. OnViewLoad copies the entry's
 * details from the Args and computes the total cost as the unit price under key 40070001 times the
 * quantity. Every frame, UpdatePrice compares that total with the points held. It shows either the
 * purchase panel or the insufficient-points panel and disables ordering when points fall short.
 * Confirming removes the popup and then raises ConfirmedEvent.
 */
using System;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17022401ShopOrderEventPointConfirmAction : Brirezo.Core.Action<Event17022401ShopOrderEventPointConfirmView>
    {
        /// <summary>
        /// Set in OnViewLoad and read every frame by UpdatePrice.
        /// </summary>
        private Args _args;
        /// <summary>
        /// Total cost; for example, a unit price of 50 and quantity 3 gives 150.
        /// </summary>
        private int _price;

        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public int eventPoint;

            public Args(JsonDictionary item, int quantity, int eventPoint)
            {
                this.item = item;
                this.quantity = quantity;
                this.eventPoint = eventPoint;
            }
        }

        /// <summary>
        /// The shop popup subscribes to this to send the purchase request.
        /// </summary>
        public event System.Action<JsonDictionary, int> ConfirmedEvent;

        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this._args = eventData.args as Args;

            this.view.itemName.text = (string)this._args.item["name"];
            this.view.quantity.number = this._args.quantity;
            this.view.category.selectedKey = (string)this._args.item["type"];
            this.view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)this._args.item["image_id"]));
            this.view.description.text = (string)this._args.item["description"];
            this.view.price.number = (int)this._args.item["price"]["40070001"] * this._args.quantity;
            this._price = (int)this._args.item["price"]["40070001"] * this._args.quantity;
            this.view.poor_price.number = this._price;
            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(RemoveSelf);
            yield break;
        }

        private void OnConfirmed()
        {
            // RemoveSelf is called before handlers are notified.
            RemoveSelf(null);
            if (this.ConfirmedEvent != null)
            {
                this.ConfirmedEvent(this._args.item, this._args.quantity);
            }
        }

        private void Update()
        {
            UpdatePrice();
        }
        private void UpdatePrice()
        {
            // Short only when the total exceeds the points; a total of 150 against 150 points
            // still allows ordering.
            bool isPoor = (this._price > this._args.eventPoint);
            this.view.poor_currentPrice.number = this._args.eventPoint;
            this.view.poor.SetActive(isPoor);
            this.view.purchase.SetActive(!isPoor);
            this.view.orderButton.interactable = !isPoor;
        }

        private void OnViewAdd()
        {
        }

        private void OnViewRemove()
        {
        }
    }
}
