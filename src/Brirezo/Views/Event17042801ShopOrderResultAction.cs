/*
 * Shows the popup that follows a completed purchase, with the bought item's name, icon, category
 * and quantity. On load it broadcasts OnEvent17042801ShopConfirmed so other listeners learn of the
 * purchase. Both buttons only remove the popup, and the caution object appears only for items of
 * type 4.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// Event shop order result action
    /// </summary>
    public class Event17042801ShopOrderResultAction : Action<Event17042801ShopOrderResultView>
    {
        private Event17042801ShopOrderResultAction.Args _args;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this._args = eventData.args as Event17042801ShopOrderResultAction.Args;

            this.view.itemName.text = (string)this._args.item["name"];
            // Reset first so the caution shows only when the type check below passes.
            this.view.caution.SetActive(false);
            if ((int)this._args.item["type"] == 4)
            {
                this.view.caution.SetActive(true);
            }
            this.view.quantity.number = this._args.quantity;
            this.view.category.selectedKey = (string)this._args.item["type"];
            this.view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)this._args.item["image_id"]));

            this.view.cancelButton.onClick.AddListener(this.RemoveSelf);
            this.view.confirmButton.onClick.AddListener(this.RemoveSelf);

			// Sent when the result view loads, not when either button is pressed.
			this.dispatcher.BroadcastEvent ("OnEvent17042801ShopConfirmed");

            yield break;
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

            public Args(JsonDictionary item, int quantity)
            {
                this.item = item;
                this.quantity = quantity;
            }
        }
    }
}
