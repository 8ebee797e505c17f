/*
 * Confirm popup for an exchange. It shows the item's name, category, icon and description plus the
 * total price (price times quantity, comma-grouped), and enables ordering only when the balance in
 * the args covers that total. Pressing order removes the popup and raises ConfirmedEvent with the
 * item and quantity. Closing removes it without raising anything.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using Or.DI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Extensions;
namespace Brirezo.Views
{
    public class Event2016ValentineTradeOrderConfirmAction : Brirezo.Core.Action<Event2016ValentineTradeOrderConfirmView>
    {
        private Event2016ValentineTradeOrderConfirmAction.Args m_args;
        private long m_priceItem;
        /// <summary>
        /// Raised once for each press of the order button.
        /// </summary>
        public event System.Action<JsonDictionary,long> ConfirmedEvent;

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            m_args = eventData.args as Event2016ValentineTradeOrderConfirmAction.Args;

            view.itemName.text = (string)m_args.item["name"];
            view.category.selectedKey = (string)m_args.item["type"];
            view.itemIcon.Load (ImageHelper.GetItemShopIconPath ((int)m_args.item["image_id"]));
            view.description.text = (string)m_args.item["description"];

            // For example, price 1500 with quantity 2 gives 3000, shown as "3,000".
            m_priceItem = (long)m_args.item["price"] * m_args.quantity;
            var digits = m_priceItem.ToString();
            digits = Regex.Replace(digits, @"(\d{1,3})(?=(?:\d{3})+(?!\d))", "$1,");
            view.purchaseItem.text = digits;
            // A balance exactly equal to the total still allows ordering.
            if (m_args.chocoCount < m_priceItem){
                view.orderButton.interactable = false;
            } else {
                view.orderButton.interactable = true;
            }

            view.header.closeButton.OnClickAsObservable().Subscribe (_ => {
                RemoveSelf ();
            });
            view.orderButton.OnClickAsObservable().Subscribe (_ => {
                OnConfirmed ();
            });
            yield break;
        }

        void OnConfirmed ()
        {
            // Removes itself, then notifies subscribers with the item and quantity taken from the
            // args.
            RemoveSelf ();
            if (ConfirmedEvent != null){
                ConfirmedEvent (m_args.item, m_args.quantity);
            }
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
            /// Balance as of opening; it is not refreshed while the popup is open.
            /// </summary>
            public long chocoCount;
            public JsonDictionary item;
            public long quantity;

            public Args (JsonDictionary item, long quantity, long chocoCount){
                this.item = item;
                this.quantity = quantity;
                this.chocoCount = chocoCount;
            }
        }

    }
}
