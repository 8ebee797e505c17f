/*
 * Runs the event shop popup: it loads the lineup and the player's event points over RPC and builds
 * one row per allowed item. An order from a row opens the confirm popup; its ConfirmedEvent sends
 * a Buy call priced in event points. A successful purchase shows the result popup, reloads the
 * lineup and event points, and sets a flag. On close, the popup broadcasts a close event and
 * returns a Result with that flag and the event points last loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Exclusion.Everyone;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Views
{
    /// <summary>
    /// Item Shop Popup Action
    /// </summary>
    public class Event17042801ShopPopupAction : Action<Event17042801ShopPopupView>
    {
        /// <summary>
        /// Price key for event points; only entries with a positive value under this key can be
        /// ordered.
        /// </summary>
        private const string PRICE_ITEM_ID = "40068001";

        // List of view objects in the store
        List<GameObject> _shopItems = new List<GameObject>();
        /// <summary>
        /// Event points from the latest lineup response; rows and the confirm popup compare prices
        /// against it.
        /// </summary>
        private int m_EventPoint;
        /// <summary>
        /// Set after any successful purchase and reported in Result.
        /// </summary>
        private bool m_isBought;

        void eventPointSet(int quantity)
        {
            this.m_EventPoint = quantity;
            this.view.eventPointCount.number = m_EventPoint;
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var res = this.engine.rpc.ObtainResponse();
            yield return this.engine.rpc.CallWait(Event17042801.GetLineup(), res);

            // Points are set before the rows are built, since SetItem uses them to enable each
            // order button.
            eventPointSet((int)res.result.dictionary["event_item_quantity"]);

            var items = (JsonCollection)res.result.dictionary["lineup"];
            
            foreach (var item in items)
            {
                var dic = (JsonDictionary)item;
                // Entries whose item_shop_id fails the CheckEveryoneId check get no row.
                if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]))
                {
                    continue;      
                }

                var obj = (GameObject)UnityEngine.Object.Instantiate(this.view.ShopItem);
                obj.GetComponent<Brirezo.View.Event17042801.Event17042801ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_ITEM_ID);
                obj.GetComponent<Brirezo.View.Event17042801.Event17042801ShopItem>().OrderEvent += this.OnOrder;
                // The false argument keeps the row's local layout instead of its world position,
                // so the layout group places it.
                obj.transform.SetParent(this.view.items.transform, false);
                this._shopItems.Add(obj);
            }

            // The close button is wired after the rows are built, once the lineup call has
            // returned.
            this.view.header.closeButton.OnClickAsObservable().Subscribe(_ => this.OnClickCloseButton());

            yield break;
        }

        /// <summary>
        /// Reloads the lineup after a purchase, showing the loading modal until OnGetLineup closes
        /// it.
        /// </summary>
        void StartItemShopGetLineup()
        {
            Container.Get<ModalService>().OpenLoading();
            this.engine.rpc.Call(Event17042801.GetLineup(), this.OnGetLineup);
        }

        void OnGetLineup(JsonObject result)
        {
            Container.Get<ModalService>().CloseLoading();
            this.view.scrollRect.ResetPosition();
            // Destroys the old rows before building new ones from the fresh lineup, so stock and
            // points shown are current.
            this._shopItems.ForEach(UnityEngine.Object.Destroy);

            var items = (JsonCollection)result.dictionary["lineup"];
            eventPointSet((int)result.dictionary["event_item_quantity"]);
            foreach (JsonObject item in items)
            {
                var dic = (JsonDictionary)item;
                if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]))
                {
                    continue;
                }
                var obj = (GameObject)UnityEngine.Object.Instantiate(this.view.ShopItem);
                obj.GetComponent<Brirezo.View.Event17042801.Event17042801ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_ITEM_ID);
                obj.GetComponent<Brirezo.View.Event17042801.Event17042801ShopItem>().OrderEvent += this.OnOrder;
                obj.transform.SetParent(this.view.items.transform, false);
                this._shopItems.Add(obj);
            }
        }

        void OnOrder(JsonDictionary item, int quantity)
        {
            JsonDictionary dic = (JsonDictionary)item["price"];
            // Orders go on only when the event-point price exists and is positive; other entries
            // are ignored.
            if (dic.ContainsKey(PRICE_ITEM_ID))
            {
                if ((int)dic[PRICE_ITEM_ID] > 0)
                {
                    this.OnOrderEventPoint(item, quantity);
                }
            }
        }

        void OnOrderEventPoint(JsonDictionary item, int quantity)
        {
            Event17042801ShopOrderEventPointConfirmAction.Args args = new Event17042801ShopOrderEventPointConfirmAction.Args(item, quantity,m_EventPoint);

            // The ConfirmedEvent can only be subscribed once the popup exists, so subscribing
            // waits for the callback.
            this.dispatcher.AddPopupAction<Event17042801ShopOrderEventPointConfirmAction>(args, OnAddedOrderConfirm);

        }

        void OnAddedOrderConfirm(Action _)
        {
            this.dispatcher.GetAction<Event17042801ShopOrderEventPointConfirmAction>().ConfirmedEvent += this.OnOrderConfirmed;
        }

        void OnOrderConfirmed(JsonDictionary item, int quantity)
        {
            JsonDictionary pay = new JsonDictionary();

            string price_type = string.Empty;
            // Calls arrive here through OnOrder, which passed only positive event-point prices, so
            // price_type becomes PRICE_ITEM_ID.
            if ((int)item["price"][PRICE_ITEM_ID] > 0)
            {
                price_type = PRICE_ITEM_ID;
            }


            // The payment maps the price key to the total, e.g. a unit price of 50 and a quantity
            // of 2 give 100.
            pay.AddObject(price_type, (int)item["price"][price_type] * quantity); 

            this.engine.rpc.Call(Event17042801.Buy((int)item["item_shop_id"], quantity, pay), delegate (JsonObject result)
            {
                OnBought(item, quantity, result);
            });
        }

        void OnBought(JsonDictionary item, int quantity, JsonObject result)
        {

            var args = new Event17042801ShopOrderResultAction.Args(item, quantity);

            this.dispatcher.AddPopupAction<Event17042801ShopOrderResultAction>(args);

            // The reload refreshes stock and the event points shown while the result popup is up.
            StartItemShopGetLineup();

            m_isBought = true;

        }

        void OnClickCloseButton()
        {

            this.dispatcher.BroadcastEvent ("OnEvent17042801ShopPopupClose");

            this.RemoveSelf(new Result(m_isBought, this.m_EventPoint));
        }

        public class Result : ActionResult
        {
            public bool isBought;
            /// <summary>
            /// Carries the event points, not an item quantity.
            /// </summary>
            public int quantity;

            public Result(bool isBought, int quantity)
            {
                this.isBought = isBought;
                this.quantity = quantity;
            }
        }
    }
}
