/*
 * Runs a purchase confirmation popup priced in battle coins. OnViewLoad fills the view from the
 * item dictionary and quantity in Args, stores the total price and wires both buttons. Every
 * frame, Update compares that total with the user's current battle coins to switch between the
 * purchase and poor panels and to enable the order button. Confirming removes the popup, then
 * raises ConfirmedEvent with the item and quantity.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
    public class ShopOrderBattleCoinConfirmAction : Action<ShopOrderBattleCoinConfirmView>
    {
        Args _args;
        int _priceCoin;

        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public Args(JsonDictionary item, int quantity) { this.item = item; this.quantity = quantity; }
        }

        public event System.Action<JsonDictionary, int> ConfirmedEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Arguments of another type give null here, and the reads below then fail.
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = (int)_args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];
            view.price.number = (int)_args.item["price"]["battle_coin"] * (int)_args.quantity;
            // Example: a unit price of 120 and quantity 3 give 360, shown in both price fields and
            // used by the affordability check.
            _priceCoin = (int)_args.item["price"]["battle_coin"] * (int)_args.quantity;
            view.poor_price.number = _priceCoin;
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
            UpdateCoin();
        }
        void UpdateCoin()
        {
            // Only a price strictly above the balance counts as poor, so paying exactly the held
            // amount is allowed.
            bool flag = _priceCoin > (int)engine.user.resource.battleCoin;
            view.poor_currentPrice.number = (int)engine.user.resource.battleCoin;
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
