/*
 * Confirms buying a large-boss shop item with money. Load fills the view from the item in Args and
 * computes total price as unit money times quantity. Update then re-checks the user's money every
 * frame to switch between the sufficient and insufficient panels and enable the order button.
 * Confirming closes the popup and then raises ConfirmedEvent with the item and quantity.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using Or.Serialization;

namespace Brirezo.Views
{
    public class LargeBossShopOrderMoneyConfirmAction : Brirezo.Core.Action<LargeBossShopOrderMoneyConfirmView>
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

        public event System.Action<JsonDictionary, int> ConfirmedEvent;
        Args _args;
        int _priceMoney;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;
            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = _args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];

            // The same total, unit money times quantity, is shown and kept for comparison; 200
            // times 2 gives 400.
            view.price.number = (int)_args.item["price"]["money"] * _args.quantity;
            _priceMoney = (int)_args.item["price"]["money"] * _args.quantity;
            view.poor_price.number = _priceMoney;

            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(RemoveSelf);

            yield break;
        }

        void OnConfirmed()
        {
            RemoveSelf();
            if (ConfirmedEvent != null)
            {
                ConfirmedEvent(_args.item, _args.quantity);
            }
        }

        /// <summary>
        /// Load does not call UpdatePrice, so the panels and button take their state from the first
        /// frame's update.
        /// </summary>
        void Update()
        {
            UpdatePrice();
        }

        void UpdatePrice()
        {
            // The balance is cast to int for comparison; a price above it disables ordering, and
            // an equal price is allowed.
            bool isPoor = (_priceMoney > (int)engine.user.resource.money);
            view.poor_currentPrice.number = (int)engine.user.resource.money;

            view.poor.SetActive(isPoor);
            view.purchase.SetActive(!isPoor);
            view.orderButton.interactable = !isPoor;
        }

        void OnViewAdd()
        {

        }

        void OnViewRemove()
        {

        }
    }
}
