/*
 * Shows a shop order as a confirmation popup with the item's name, type, icon, description,
 * quantity and total price. It disables ordering while the total exceeds the money passed in.
 * Order closes the popup and raises ConfirmedEvent with the item and quantity; cancel only closes
 * it.
 */
using Or.DI;
using Brirezo.Core;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Views;
using UniLinq;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;
namespace Brirezo.Views
{
    public class SummerFes2015TradeConfirmAction : Action<SummerFes2015TradeConfirmView>
    {
        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public int money;
            public Args(JsonDictionary item, int quantity, int money)
            {
                this.item = item;
                this.quantity = quantity;
                this.money = money;
            }
        }

        private Args _args;
        /// <summary>
        /// Total price, computed as the first price value times the quantity; for example, 50 × 3 =
        /// 150.
        /// </summary>
        int _price;

        /// <summary>
        /// Subscribed by the trade action in its AddPopupAction callback.
        /// </summary>
        public event System.Action<JsonDictionary, int> ConfirmedEvent;
        
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = _args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];
            var price = (JsonDictionary)_args.item["price"];
            // Only the first currency in the price dictionary counts.
            _price = (int)price.Values.First()*_args.quantity;
            view.price.number = _price;
            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(() => RemoveSelf());

            UpdateMagic();
            yield break;
        }

        private void OnConfirmed()
        {
            // The handler is copied to a local before the null check, so the same snapshot is
            // checked and invoked.
            RemoveSelf();
            var handler = ConfirmedEvent;
            if (handler != null) {
                handler(_args.item, _args.quantity);
            }
        }

        private void Update()
        {
            UpdateMagic();
        }

        /// <summary>
        /// Counts as poor only when the total is strictly greater than the money. A total of 150
        /// against 150 money keeps the order button enabled.
        /// </summary>
        private void UpdateMagic()
        {
            var poor = _price > _args.money;
            view.poor.SetActive(poor);
            view.orderButton.interactable = !poor;
        }

        private void OnViewAdd()
        {
		}

		private void OnViewRemove()
        {
		}
        
    }
}
