/*
 * Runs the confirmation popup for buying a shop item with event points. OnViewLoad reads an Args
 * of item, quantity and the current event points, fills the view, and stores the total as the unit
 * price times the quantity. Whenever Update runs, it compares that total with the event points to
 * show either the purchase panel or the shortfall panel and to enable ordering. Confirming raises
 * ConfirmedEvent, which the shop popup subscribes to once this action has been added.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.Serialization;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// Event shop order confirm action
    /// </summary>
    public class Event17042801ShopOrderEventPointConfirmAction : Action<Event17042801ShopOrderEventPointConfirmView>
    {
        private Event17042801ShopOrderEventPointConfirmAction.Args _args;

        /// <summary>
        /// Key of the event-point entry in an item's price dictionary; it must match the key the
        /// shop popup uses.
        /// </summary>
        private const string PRICE_ITEM_ID = "40068001";
        /// <summary>
        /// Total cost of this order, set once in OnViewLoad.
        /// </summary>
        private int _price;

        private System.Action<JsonDictionary, int> cbc;
        public event System.Action<JsonDictionary, int> ConfirmedEvent {
            add { this.cbc += value; }
            remove { this.cbc -= value; }
        }
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this._args = eventData.args as Event17042801ShopOrderEventPointConfirmAction.Args;

            this.view.itemName.text = (string)this._args.item["name"];
            this.view.quantity.number = this._args.quantity;
            this.view.category.selectedKey = (string)this._args.item["type"];
            this.view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)this._args.item["image_id"]));
            this.view.description.text = (string)this._args.item["description"];
            // Total cost, e.g. a unit price of 50 and a quantity of 3 show 150.
            this.view.price.number = (int)this._args.item["price"][PRICE_ITEM_ID] * this._args.quantity;

            this._price = (int)this._args.item["price"][PRICE_ITEM_ID] * this._args.quantity;

            // The shortfall panel shows the same total beside the points the player has.
            this.view.poor_price.number = this._price;

            this.view.orderButton.onClick.AddListener(this.OnConfirmed);
            this.view.cancelButton.onClick.AddListener(this.RemoveSelf);

            yield break;
        }

        void OnConfirmed() {
            // RemoveSelf runs before the event is raised; subscribers get the item and quantity
            // from _args.
            RemoveSelf();

            if (this.cbc != null) {
                this.cbc(this._args.item, this._args.quantity);
            }
        }

        void Update()
        {
            UpdatePrice();
        }

        void UpdatePrice()
        {
            // With a total of 150 and 120 points, the shortfall panel shows and ordering is
            // disabled; a total equal to the points is allowed.
            bool isPoorPrice = this._price > this._args.eventPoint;

            this.view.poor_currentPrice.number = this._args.eventPoint;

            this.view.poor.SetActive(isPoorPrice);
            this.view.purchase.SetActive(!isPoorPrice);

            this.view.orderButton.interactable = !isPoorPrice;
        }

        void OnViewAdd()
        {
        }

        /// <summary>
        /// ViewRemove Event
        /// </summary>
        void OnViewRemove()
        {
        }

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
    }
}
