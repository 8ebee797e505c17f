/*
 * Confirmation popup for buying with an event shop's item currency instead of a user resource.
 * Args carries the item, the quantity and an eventShop dictionary whose item entry names the
 * currency item. Its image fills the three price icons, its item_id keys the item's price table,
 * and its quantity serves as the balance. OnViewLoad computes the total once; Update re-checks it
 * every frame to switch panels and the order button, and confirming removes the popup and raises
 * ConfirmedEvent.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
    public class ShopOrderItemConfirmAction : Action<ShopOrderItemConfirmView>
    {
        Args _args;
        int _priceItem;

        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public JsonDictionary eventShop;
            public Args(JsonDictionary item, int quantity, JsonDictionary eventShop) { this.item = item; this.quantity = quantity; this.eventShop = eventShop; }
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
            view.priceIcon.Load(ImageHelper.GetItemIconPath((int)_args.eventShop["item"].dictionary["image_id"]));
            view.poorPriceIcon.Load(ImageHelper.GetItemIconPath((int)_args.eventShop["item"].dictionary["image_id"]));
            view.poorPriceIcon2.Load(ImageHelper.GetItemIconPath((int)_args.eventShop["item"].dictionary["image_id"]));
            // The price table is keyed by the currency item_id as a string; example: item_id 5,
            // price entry "5" of 10 and quantity 4 give 40.
            view.price.number = (int)_args.item["price"][_args.eventShop["item"].dictionary["item_id"].ToString()] * (int)_args.quantity;
            _priceItem = (int)_args.item["price"][_args.eventShop["item"].dictionary["item_id"].ToString()] * (int)_args.quantity;
            view.poor_price.number = _priceItem;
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
            // The balance is read from the eventShop dictionary held in Args, not from
            // engine.user, so the check follows whatever that dictionary holds.
            bool flag = _priceItem > (int)_args.eventShop["item"].dictionary["quantity"];
            view.poor_currentPrice.number = (int)_args.eventShop["item"].dictionary["quantity"];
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
