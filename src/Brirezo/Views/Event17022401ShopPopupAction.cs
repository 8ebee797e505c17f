/*
 * Event shop popup. On load it fetches the lineup and the player's event points, builds one
 * Event17022401ShopItem row per entry that passes the exclusion check, and routes each row's order
 * event to OnOrder. An order with a positive event-point price opens the confirm popup, whose
 * ConfirmedEvent leads to the Buy request. A completed buy shows the result popup and refetches
 * the lineup, which rebuilds the rows. Closing returns a Result holding whether anything was
 * bought and the latest point count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.View.Event17022401;
using Or.Serialization;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17022401ShopPopupAction : Brirezo.Core.Action<Event17022401ShopPopupView>
    {
        /// <summary>
        /// Returned on close; quantity carries the event-point count, not an item quantity.
        /// </summary>
        public class Result : ActionResult
        {
            public bool isBought;
            public int quantity;
            public Result(bool isBought, int quantity)
            {
                this.isBought = isBought;
                this.quantity = quantity;
            }
        }
        /// <summary>
        /// Points held as last reported by the server; rows and the confirm popup use it for
        /// affordability checks.
        /// </summary>
        private int m_EventPoint;
        /// <summary>
        /// Rows built from the current lineup, destroyed when it reloads.
        /// </summary>
        private List<GameObject> _shopItems = new List<GameObject>();
        /// <summary>
        /// Set while an order is being opened, so taps on other rows are ignored.
        /// </summary>
        private bool _isOrder;
        private bool _isBought;
        /// <summary>
        /// Key into each entry's price dictionary for event-point prices.
        /// </summary>
        private const string PRICE_TYPE = "40070001";

        private void eventPointSet(int quantity)
        {
            this.m_EventPoint = quantity;
            this.view.eventPointCount.number = this.m_EventPoint;
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var response = this.engine.rpc.ObtainResponse();
            yield return this.engine.rpc.CallWait(Event17022401.GetLineup(), response);
            this.eventPointSet((int)response.result.dictionary["material_quantity"]);
            var items = (JsonCollection)response.result.dictionary["lineup"];
            foreach (var item in items)
            {
                var dic = (JsonDictionary)item;
                // Entries failing the exclusion check on item_shop_id get no row.
                if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]))
                {
                    continue;
                }
                var shopItem = (GameObject)GameObject.Instantiate(this.view.ShopItem);
                shopItem.GetComponent<Event17022401ShopItem>().SetItem((JsonDictionary)item, this.m_EventPoint, PRICE_TYPE);
                shopItem.GetComponent<Event17022401ShopItem>().OrderEvent += this.OnOrder;
                // Passing false keeps the row's local placement under the layout group rather than
                // its world position.
                shopItem.transform.SetParent(this.view.items.transform, false);
                this._shopItems.Add(shopItem);
            }

            this.view.header.backButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    OnClickBackButton();
                });

        }

        /// <summary>
        /// Refetches the lineup behind a loading modal, which OnGetLineup closes.
        /// </summary>
        private void StartItemShopGetLineup()
        {
            Or.DI.Container.Get<ModalService>().OpenLoading();
            this.engine.rpc.Call(
                Event17022401.GetLineup(),
                (result) =>
                {
                    this.OnGetLineup(result);
                }
            );
        }

        private void OnGetLineup(JsonObject result)
        {
            Or.DI.Container.Get<ModalService>().CloseLoading(false);
            this.view.scrollRect.ResetPosition();
            // Old rows are destroyed before the new lineup is built the same way as in OnViewLoad.
            _shopItems.ForEach(GameObject.Destroy);
            var lineup = (JsonCollection)result.dictionary["lineup"];
            this.eventPointSet((int)result.dictionary["material_quantity"]);
            foreach (var item in lineup)
            {
                var dic = (JsonDictionary)item;
                if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]))
                {
                    continue;
                }
                var shopItem = (GameObject)GameObject.Instantiate(this.view.ShopItem);
                shopItem.GetComponent<Event17022401ShopItem>().SetItem((JsonDictionary)item, this.m_EventPoint, PRICE_TYPE);
                shopItem.GetComponent<Event17022401ShopItem>().OrderEvent += this.OnOrder;
                shopItem.transform.SetParent(this.view.items.transform, false);
                this._shopItems.Add(shopItem);
            }
        }

        private void OnOrder(JsonDictionary item, int quantity)
        {
            if (this._isOrder) return;
            this._isOrder = true;
            // Blocking header raycasts keeps the back button from closing the shop mid-order.
            this.view.headerGroup.blocksRaycasts = false;
            JsonDictionary price = (JsonDictionary)item["price"];
            // Entries without a positive event-point price skip confirmation and only release the
            // guard.
            if (price.ContainsKey(PRICE_TYPE) && (int)price[PRICE_TYPE] > 0)
            {
                OnOrderEventPoint(item, quantity);
            }
            else
            {
                this.OrderPopupFinish();
            }
        }

        private void OnOrderEventPoint(JsonDictionary item, int quantity)
        {
            var args = new Event17022401ShopOrderEventPointConfirmAction.Args(item, quantity, m_EventPoint);
            // Once the confirm popup is added, the guard is lifted and the shop subscribes to its
            // confirmation.
            this.dispatcher.AddPopupAction<Event17022401ShopOrderEventPointConfirmAction>(args, (action) =>
            {
                this.OrderPopupFinish();
                this.dispatcher.GetAction<Event17022401ShopOrderEventPointConfirmAction>().ConfirmedEvent += this.OnOrderConfirmed;
            });
        }

        private void OrderPopupFinish()
        {
            this.view.headerGroup.blocksRaycasts = true;
            this._isOrder = false;
        }

        private void OnOrderConfirmed(JsonDictionary item, int quantity)
        {
            var use_material = new JsonDictionary();
            string priceType = String.Empty;
            if ((int)item["price"][PRICE_TYPE] > 0)
            {
                priceType = PRICE_TYPE;
            }
            // The payload maps the price key to the total spent; for example, a unit price of 50
            // and quantity 3 send 150.
            use_material.AddObject(priceType, (int)item["price"][priceType] * quantity);
            this.engine.rpc.Call(
                Event17022401.Buy((int)item["item_shop_id"], quantity, use_material),
                (result) => { this.OnBought(item, quantity, result); }
            );
        }

        private void OnBought(JsonDictionary item, int quantity, JsonObject result)
        {
            var args = new Event17022401ShopOrderResultAction.Args(item, quantity);
            this.dispatcher.AddPopupAction<Event17022401ShopOrderResultAction>(args);
            // Refetching makes stock and point counts reflect the purchase.
            this.StartItemShopGetLineup();
            // Reported in the Result when the shop closes.
            this._isBought = true;
        }

        private void OnClickBackButton()
        {
            // Listeners get the close event before the popup removes itself with its Result.
            this.dispatcher.BroadcastEvent("OnEvent17022401ShopPopupClose");
            this.RemoveSelf(new Result(this._isBought, this.m_EventPoint));
        }
    }
}
