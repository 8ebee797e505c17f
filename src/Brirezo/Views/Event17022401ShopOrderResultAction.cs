/*
 * Purchase-complete popup showing the bought entry's name, quantity, category and icon; both of
 * its buttons just close it. On load it broadcasts OnEvent17022401ShopConfirmed through the
 * dispatcher so listeners can react to the finished purchase.
 */
using System;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;


namespace Brirezo.Views
{
    /// <summary>
    /// 発注完了
    /// </summary>
    public class Event17022401ShopOrderResultAction : Brirezo.Core.Action<Event17022401ShopOrderResultView>
    {
        private Args _args;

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

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this._args = eventData.args as Args;
            this.view.itemName.text = (string)this._args.item["name"];
            // Hidden first so the caution panel appears only for entries of type 4, whatever the
            // prefab's default.
            this.view.caution.SetActive(false);
            if((int)this._args.item["type"] == 4)
            {
                this.view.caution.SetActive(true);
            }
            this.view.quantity.number = this._args.quantity;
            this.view.category.selectedKey = (string)this._args.item["type"];
            this.view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)this._args.item["image_id"]));
            view.cancelButton.onClick.AddListener(RemoveSelf);
            view.confirmButton.onClick.AddListener(RemoveSelf);
            dispatcher.BroadcastEvent("OnEvent17022401ShopConfirmed");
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
