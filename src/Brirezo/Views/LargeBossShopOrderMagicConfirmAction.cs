/*
 * Confirms buying a large-boss shop item with magic. Load fills the view from the item in Args and
 * works out total price as unit magic times quantity. UpdateMagic then runs on load and every
 * frame, so the sufficient or insufficient panel and the order button follow the user's current
 * magic. Confirming closes the popup and then raises ConfirmedEvent with the item and quantity.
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
    public class LargeBossShopOrderMagicConfirmAction : Brirezo.Core.Action<LargeBossShopOrderMagicConfirmView>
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

        /// <summary>
        /// Raised on confirm with the item and quantity taken from Args.
        /// </summary>
        public event System.Action<JsonDictionary, int> ConfirmedEvent;
        Args _args;
        int _priceMagic;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;
            view.itemName.text = (string)_args.item["name"];
            view.quantity.number = _args.quantity;
            view.category.selectedKey = (string)_args.item["type"];
            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
            view.description.text = (string)_args.item["description"];

            // A unit price of 30 magic and a quantity of 3 give 90.
            _priceMagic = (int)_args.item["price"]["magic"] * _args.quantity;
            view.purchase_magic.number = _priceMagic;
            view.poor_magic.number = _priceMagic;

            view.orderButton.onClick.AddListener(OnConfirmed);
            view.cancelButton.onClick.AddListener(RemoveSelf);

            UpdateMagic();

            yield break;
        }

        void OnConfirmed()
        {
            // _args stays set after removal, so the event still receives the item.
            RemoveSelf();
            if (ConfirmedEvent != null)
            {
                ConfirmedEvent(_args.item, _args.quantity);
            }
        }

        void Update()
        {
            UpdateMagic();
        }

        void UpdateMagic()
        {
            // A price of 90 against 80 magic counts as insufficient: the poor panel shows and the
            // order button is disabled. A price equal to the balance is allowed.
            bool isPoor = (_priceMagic > engine.user.resource.magic);
            view.poor_currentMagic.number = engine.user.resource.magic;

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
