/*
 * Confirmation popup for a purchase paid in money. OnViewLoad fills the view from the item
 * dictionary and quantity in Args, stores the total price and wires the buttons. Every frame,
 * Update compares that total with the user's current money to choose the purchase or poor panel
 * and enable the order button. Confirming removes the popup, then raises ConfirmedEvent.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
    public class ShopOrderMoneyConfirmAction : Action<ShopOrderMoneyConfirmView>
    {
        Args _args;
        int _priceMoney;

        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public Args(JsonDictionary item, int quantity) { this.item = item; this.quantity = quantity; }
        }

        public event System.Action<JsonDictionary, int> ConfirmedEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = (int)_args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];
            view.price.number = (int)_args.item["price"]["money"] * (int)_args.quantity;
            // Example: a unit price of 300 and quantity 2 give 600 for both the display and the
            // check.
            _priceMoney = (int)_args.item["price"]["money"] * (int)_args.quantity;
            view.poor_price.number = _priceMoney;
            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(() => RemoveSelf());
            yield break;
        }

        void OnConfirmed()
        {
            RemoveSelf();
            if (ConfirmedEvent != null) ConfirmedEvent(_args.item, _args.quantity);
        }

        void Update()
        {
            UpdatePrice();
        }
        void UpdatePrice()
        {
            // A price equal to the held money is affordable; only a larger one disables ordering.
            bool flag = _priceMoney > (int)engine.user.resource.money;
            view.poor_currentPrice.number = (int)engine.user.resource.money;
            view.poor.SetActive(flag);
            view.purchase.SetActive(!flag);
            view.orderButton.interactable = !flag;
        }

        void OnViewAdd()
        {
            
        }

        void OnViewRemove()
        {
            
        }
    }
}
