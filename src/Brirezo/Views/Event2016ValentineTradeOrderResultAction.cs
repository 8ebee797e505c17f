/*
 * Popup shown after a purchase with the item name, category, icon and a quantity fixed at 1. A
 * caution object appears only when the item's type equals 4. Confirm, close and back each remove
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Or.DI;
using Or.Serialization;
using UniRx;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Extensions;
namespace Brirezo.Views
{
    public class Event2016ValentineTradeOrderResultAction : Action<Event2016ValentineTradeOrderResultView>
    {
        private Event2016ValentineTradeOrderResultAction.Args m_args;

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            m_args = eventData.args as Event2016ValentineTradeOrderResultAction.Args;

            view.itemName.text = (string)m_args.item["name"];
            // Fixed at 1, matching the single-unit orders raised by TradeItem.
            view.quantity.number = 1;
            view.category.selectedKey = (string)m_args.item["type"];
            // Hidden first, so only type 4 shows the caution.
            view.caution.SetActive (false);
            if ((int)m_args.item["type"] == 4){
                view.caution.SetActive (true);
            }
            view.itemIcon.Load (ImageHelper.GetItemShopIconPath ((int)m_args.item["image_id"]));

            view.confirmButton.OnClickAsObservable().Subscribe (_ => {
                RemoveSelf ();
            });
            view.header.closeButton.OnClickAsObservable().Subscribe (_ => {
                RemoveSelf ();
            });
            view.header.backButton.OnClickAsObservable().Subscribe (_ => {
                RemoveSelf ();
            });
            yield break;
        }

        void OnViewAdd ()
        {
        }

        void OnViewRemove ()
        {
        }

        public class Args : ActionArgs
        {
            /// <summary>
            /// Lineup entry of the bought item, read for name, type and image_id.
            /// </summary>
            public JsonDictionary item;

            public Args (JsonDictionary item){
                this.item = item;
            }
        }

    }
}
