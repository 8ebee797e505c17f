/*
 * Confirmation popup shown before an event-point exchange. OnViewLoad reads the Args, fills name,
 * icon, description and quantity, and computes the total cost once. Update then re-evaluates each
 * frame whether that cost exceeds the held points, swapping the purchase and shortage panels and
 * gating the order button. Confirming closes the popup and raises ConfirmedEvent with the item and
 * quantity; cancelling only closes it.
 */
namespace Brirezo.Views
{
    using System.Collections;

    using UnityEngine;
    using UnityEngine.UI;

    using Or.Serialization;

    using Brirezo.Commands;
    using Brirezo.Core;
    using Brirezo.Helpers;
    /// <summary>
    /// イベントショップで交換をするときに購入確認するアクション.
    /// </summary>
    public class Event16042201ShopOrderEventPointConfirmAction : Action<Event16042201ShopOrderEventPointConfirmView>
    {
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

        private Args _args;
        private int _price;

        /// <summary>
        /// Args is read with as, so the popup must be opened with this class's Args for the lines
        /// below to work.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = _args.quantity;

            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

            view.description.text = (string)_args.item["description"];

            // Total cost is the unit price under the same key the shop popup uses, times quantity:
            // 300 per unit and 2 units give 600.
            view.price.number = (int)_args.item["price"]["40085011"] * _args.quantity;
            _price = (int)_args.item["price"]["40085011"] * _args.quantity;

            view.poor_price.number = _price;

            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(RemoveSelf);

            yield break;
        }

        event System.Action<JsonDictionary, int> confirmedHandler;
        public event System.Action<JsonDictionary, int> ConfirmedEvent {
            add { confirmedHandler += value; }
            remove { confirmedHandler -= value; }
        }

        private void OnConfirmed()
        {
            // The popup is removed before listeners run, so a handler that opens another popup
            // does so after this one is gone.
            RemoveSelf();

            if (confirmedHandler != null) {
                confirmedHandler(_args.item, _args.quantity);
            }
        }

        void Update()
        {
            UpdatePrice();
        }

        private void UpdatePrice()
        {
            // Cost 600 against 500 points gives isOver true, so the shortage panel shows and
            // ordering is disabled; 500 or fewer is purchasable.
            bool isOver = _price > _args.eventPoint;
            view.poor_currentPrice.number = _args.eventPoint;
            view.poor.SetActive(isOver);
            view.purchase.SetActive(!isOver);
            view.orderButton.interactable = !isOver;
            
        }

        private void OnViewAdd()
        {
        }

        private void OnViewRemove()
        {
        }
    }
}
