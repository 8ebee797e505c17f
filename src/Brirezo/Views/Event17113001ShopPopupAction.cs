/*
 * Runs the event shop popup. It loads the lineup and the player's event point count by RPC, builds
 * one shop item for each entry that passes the exclusion check, and routes each item's order
 * through a confirm popup to a Buy call. After a buy it opens the result popup, reloads the lineup
 * behind a loading modal, and marks the session as bought. Closing broadcasts
 * OnEvent17113001ShopPopupClose and returns a Result with the bought flag and the last event point
 * count. The magic amount is read from UserService each time the point count is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.View.Event17113001;
using Brirezo.Exclusion;
using Or.DI;
using Or.Serialization;
using JsonItem = Or.Serialization.JsonObject;
using JsonItemCollection = Or.Serialization.JsonCollection;

namespace Brirezo.Views {
    public class Event17113001ShopPopupAction : Brirezo.Core.Action<Event17113001ShopPopupView> {
        private const string PRICE_ITEM_ID = "40058001";

        /// <summary>
        /// Returned by RemoveSelf on close. quantity carries m_EventPoint, the event point count,
        /// and not an order quantity.
        /// </summary>
        public class Result : ActionResult
        {
            public bool isBought;
            public int quantity;

            public Result(bool isBought,int quantity)
            {
                this.isBought = isBought;
                this.quantity = quantity;
            }
        }

        // アクション終了時に返却する変数
        private bool m_isBought = false;
        
        // クーポンの枚数
        private int m_EventPoint = 0;
        // シャインストーンの数
        private int m_magic = 0;

        // 生成したショップアイテム
        private List<GameObject> _shopItems = new List<GameObject>();

        /// <summary>
        /// Takes the event point count from the lineup response. The magic count comes from the
        /// local UserService rather than from the response.
        /// </summary>
        private void eventPointSet(int quantity)
        {
            m_EventPoint = quantity;
            m_magic = Container.Get<UserService>().resource.magic;
            view.eventPointCount.number = m_EventPoint;
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            var resp = engine.rpc.ObtainResponse();
			// The coroutine pauses here until the RPC has filled resp.
			yield return engine.rpc.CallWait(Event17113001.GetLineup(), resp);
            eventPointSet((int)resp.result.dictionary["quantity"]);
            var items = (JsonItemCollection)resp.result.dictionary["lineup"];
            foreach (JsonItem item in items) {
                GameObject tradeView;
                JsonDictionary dic = (JsonDictionary)item;

                // 特定IDであれば、ショップ一覧への追加をしない
                if (!Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) continue;
                // Each clone gets the held amounts as they are at build time, and its OrderEvent
                // leads to OnOrder.
                tradeView = UnityEngine.Object.Instantiate(view.ShopItem);
                tradeView.GetComponent<Event17113001ShopItem>().SetItem((JsonDictionary)item,m_EventPoint,m_magic,PRICE_ITEM_ID);
                tradeView.GetComponent<Event17113001ShopItem>().OrderEvent += OnOrder;
                tradeView.transform.SetParent(view.items.transform, false);
                _shopItems.Add(tradeView);
            }

            // Subscribed only in this load coroutine. The reload path in OnGetLineup does not
            // subscribe again.
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
            {
                OnClickCloseButton();     
            });
        }

        /// <summary>
        /// Reload path used after a purchase. It opens the loading modal, and OnGetLineup closes
        /// it.
        /// </summary>
        private void StartItemShopGetLineup()
        {
            Container.Get<ModalService>().OpenLoading();
            engine.rpc.Call(Event17113001.GetLineup(), OnGetLineup);
        }

        private void OnGetLineup(JsonObject result)
        {
            Container.Get<ModalService>().CloseLoading();

            // Scrolls back to the start before the old items are destroyed.
            view.scrollRect.ResetPosition();

            // アイテムを削除。
            _shopItems.ForEach(UnityEngine.Object.Destroy);

            // Same build loop as OnViewLoad, run with the refreshed counts.
            var itemCollection = (JsonItemCollection)result.dictionary["lineup"];
            eventPointSet((int)result.dictionary["quantity"]);
            foreach (JsonItem item in itemCollection) {
                GameObject tradeView;
                JsonDictionary dic = (JsonDictionary)item;

                // 特定IDであれば、ショップ一覧への追加をしない
                if (!Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) continue;
                tradeView = UnityEngine.Object.Instantiate(view.ShopItem);
                tradeView.GetComponent<Event17113001ShopItem>().SetItem((JsonDictionary)item,m_EventPoint,m_magic, PRICE_ITEM_ID);
                tradeView.GetComponent<Event17113001ShopItem>().OrderEvent += OnOrder;
                tradeView.transform.SetParent(view.items.transform, false);
                _shopItems.Add(tradeView);
            }
        }

        /// <summary>
        /// Opens the confirm popup only when the chosen currency's unit price is above 0.
        /// PRICE_ITEM_ID is checked first, so an item priced in both goes the event point way. A
        /// price of 0 does nothing.
        /// </summary>
        private void OnOrder(JsonDictionary item, int quantity)
        {
            JsonDictionary priceDic = (JsonDictionary)item["price"];
            if ( priceDic.ContainsKey(PRICE_ITEM_ID) )
            {
                if ( (int)priceDic[PRICE_ITEM_ID] > 0 )
                {
                    OnOrderEventPoint(item, quantity);
                }
            }
            else if ( priceDic.ContainsKey("magic") )
            {
                if ( (int)priceDic["magic"] > 0 )
                {
                    OnOrderEventPoint(item, quantity);
                }
            }
        }

        /// <summary>
        /// Serves both currencies. It passes both held amounts, and the confirm popup compares
        /// against whichever price it picks.
        /// </summary>
        private void OnOrderEventPoint(JsonDictionary item, int quantity)
        {
            var args = new Event17113001ShopOrderEventPointConfirmAction.Args(item, quantity, m_EventPoint, m_magic);
            dispatcher.AddPopupAction<Event17113001ShopOrderEventPointConfirmAction>(args, (_) =>
            {
                // The handler is attached in the callback, once the confirm action exists, so
                // GetAction can find it.
                dispatcher.GetAction<Event17113001ShopOrderEventPointConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
            });
        }

        /// <summary>
        /// Builds price_items as one entry mapping the currency key to the total cost: unit price
        /// 30 and quantity 3 gives 90 under that key. The key is chosen in the same order as
        /// OnOrder, event point first.
        /// </summary>
        private void OnOrderConfirmed(JsonDictionary item, int quantity)
        {
            var price_items = new JsonDictionary();

            string tmpPriceKey = string.Empty;
            JsonDictionary priceDic = (JsonDictionary)item["price"];
            if( priceDic.ContainsKey(PRICE_ITEM_ID) && (int)priceDic[PRICE_ITEM_ID] > 0)
            {
                tmpPriceKey = PRICE_ITEM_ID;
            }
            else if ( priceDic.ContainsKey("magic") && (int)priceDic["magic"] > 0)
            {
                tmpPriceKey = "magic";
            }
            price_items.AddObject(tmpPriceKey, (int)item["price"][tmpPriceKey] * quantity);

            engine.rpc.Call(Event17113001.Buy((int)item["item_shop_id"], quantity, price_items), (JsonObject result) => OnBought(item, quantity, result));
        }

        /// <summary>
        /// Opens the result popup and reloads the lineup. m_isBought is set so that closing reports
        /// a purchase.
        /// </summary>
        private void OnBought(JsonDictionary item, int quantity, JsonObject result) {
            var args = new Event17113001ShopOrderResultAction.Args(item, quantity);
            dispatcher.AddPopupAction<Event17113001ShopOrderResultAction>(args);
            StartItemShopGetLineup();
            m_isBought = true;
        }

        private void OnClickCloseButton()
        {
            dispatcher.BroadcastEvent("OnEvent17113001ShopPopupClose");
            // Result.quantity gets the current event point count.
            RemoveSelf(new Result(m_isBought, m_EventPoint));
        }
    }
}
