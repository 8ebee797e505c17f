/*
 * Confirmation popup for a purchase paid in magic. OnViewLoad fills the item details, stores the
 * total magic cost, shows it in both panels and wires the buttons. It then checks affordability at
 * once, so the right panel shows before the first Update, and re-checks every frame against the
 * user's current magic. Confirming removes the popup and raises ConfirmedEvent with the item and
 * quantity.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
    public class ShopOrderMagicConfirmAction : Action<ShopOrderMagicConfirmView>
    {
        Args _args;
        int _priceMagic;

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
            // Example: 50 magic each for quantity 2 gives 100.
            _priceMagic = (int)_args.item["price"]["magic"] * (int)_args.quantity;
            view.purchase_magic.number = _priceMagic;
            view.poor_magic.number = _priceMagic;
            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(() => RemoveSelf());
            UpdateMagic();
            yield break;
        }

        void OnConfirmed()
        {
            RemoveSelf();
            if (ConfirmedEvent != null) ConfirmedEvent(_args.item, _args.quantity);
        }

        void Update()
        {
            UpdateMagic();
        }
        void UpdateMagic()
        {
            // Holding exactly the cost still allows the order; only a cost above the balance shows
            // the poor panel.
            bool flag = _priceMagic > engine.user.resource.magic;
            view.poor_currentMagic.number = engine.user.resource.magic;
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
