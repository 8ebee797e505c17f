/*
 * Result popup shown after an exchange succeeds. OnViewLoad fills the item name, quantity and
 * icon, shows the caution object only for item type 4, wires both buttons to close the popup, and
 * broadcasts OnEvent16042201ShopConfirmed to the dispatcher.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    using Or.Serialization;

    using Brirezo.Core;
    using Brirezo.Helpers;

    /// <summary>
    /// イベントショップで交換完了時に出るアクション.
    /// </summary>
    public class Event16042201ShopOrderResultAction : Action<Event16042201ShopOrderResultView>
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

        private Args _args;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;

            view.itemName.text = (string)_args.item["name"];

            // Caution is hidden first so it appears only when the type check below matches.
            view.caution.SetActive(false);
            if((int)_args.item["type"] == 4){
                view.caution.SetActive(true);
            }

            view.quantity.number = _args.quantity;

            view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

            view.cancelButton.onClick.AddListener(RemoveSelf);
            view.confirmButton.onClick.AddListener(RemoveSelf);

            // Sent from load rather than from a button, so listeners are notified as soon as the
            // popup appears, whichever button later closes it.
            dispatcher.BroadcastEvent("OnEvent16042201ShopConfirmed");

            yield break;
        }

        private void OnViewAdd()
        {
        }

        private void OnViewRemove()
        {
        }
    }
}
