/*
 * Event shop popup that lists exchangeable items and runs the purchase flow. OnViewLoad waits for
 * the lineup RPC, stores the held points, and instantiates one row per item that passes the
 * exclusion check, subscribing OnOrder to each. An order with a positive price under PRICE_TYPE
 * opens the confirmation popup, whose ConfirmedEvent leads to OnOrderConfirmed and the Buy RPC.
 * OnBought shows the result popup and refetches the lineup through OnGetLineup, which rebuilds the
 * rows. The back button broadcasts a close event and removes the popup with a Result carrying
 * m_isBought and m_EventPoint.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    using UniRx;

    using Or.Serialization;

    using Brirezo.Commands;
    using Brirezo.Core;
    using Brirezo.Exclusion;
    using Brirezo.Helpers;
    using Brirezo.Services;
    using Brirezo.View.Event16042201;

    public class Event16042201ShopPopupAction : Action<Event16042201ShopPopupView>
    {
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
        /// Keeps the stored points and the header counter in step; both lineup paths call it before
        /// building rows, so rows are gated against the fresh value.
        /// </summary>
        private void eventPointSet(int quantity)
        {
            m_EventPoint = quantity;
            view.eventPointCount.number = m_EventPoint;
        }

        private List<GameObject> _shopItems = new List<GameObject>();

        private int m_EventPoint;
        private bool m_isBought;

        /// <summary>
        /// Price dictionary key for event points, shared by rows, order checks and the Buy payload.
        /// </summary>
        private const string PRICE_TYPE = "40085011";

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event16042201.GetLineup(), response);
            
            eventPointSet((int)response.result.dictionary["quantity"]);

            JsonCollection items = (JsonCollection)response.result.dictionary["lineup"];
            foreach (JsonObject item in items)
            {
                JsonDictionary dic = (JsonDictionary)item;

                
                // Items whose item_shop_id fails the exclusion check get no row at all.
                if(Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]) == false){
                    continue;
                }

                GameObject entry = Instantiate(view.ShopItem);
                // Rows receive the held points so each can disable its order button when the price
                // exceeds them.
                entry.GetComponent<Event16042201ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_TYPE);
                entry.GetComponent<Event16042201ShopItem>().OrderEvent += OnOrder;
                // worldPositionStays false lets the layout group position the row instead of
                // keeping the prefab's world position.
                entry.transform.SetParent(view.items.transform, false);

                _shopItems.Add(entry);
            }

            view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());

            yield break;
        }

        private void StartItemShopGetLineup()
        {
            // The loading modal stays open until OnGetLineup closes it.
            Or.DI.Container.Get<ModalService>().OpenLoading();
            engine.rpc.Call(Event16042201.GetLineup(), OnGetLineup);
        }

        private void OnGetLineup(JsonObject result)
        {
            Or.DI.Container.Get<ModalService>().CloseLoading();

            view.scrollRect.ResetPosition();

            // Destroys every previously created row object before the fresh lineup is
            // instantiated.
            _shopItems.ForEach(Destroy);
            
            JsonCollection items = (JsonCollection)result.dictionary["lineup"];
            eventPointSet((int)result.dictionary["quantity"]);

            foreach (JsonObject item in items)
            {
                JsonDictionary dic = (JsonDictionary)item;

                
                if(Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]) == false){
                    continue;
                }

                GameObject entry = Instantiate(view.ShopItem);
                entry.GetComponent<Event16042201ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_TYPE);
                entry.GetComponent<Event16042201ShopItem>().OrderEvent += OnOrder;
                entry.transform.SetParent(view.items.transform, false);

                _shopItems.Add(entry);
            }

        }

        //---------------------------------------------------------------------
        //
        // 購入
        //

        private void OnOrder(JsonDictionary item, int quantity)
        {
            JsonDictionary prices = (JsonDictionary)item["price"];
            
            // Only items with a positive price under PRICE_TYPE proceed; any other order is
            // ignored.
            if(prices.ContainsKey(Event16042201ShopPopupAction.PRICE_TYPE)){

                if((int)prices[Event16042201ShopPopupAction.PRICE_TYPE] > 0){
                    OnOrderEventPoint(item, quantity);
                }
            }

        }

        /// <summary>
        /// イベントポイントによる購入＆交換処理のみ
        /// </summary>
        private void OnOrderEventPoint(JsonDictionary item, int quantity)
        {
            // 確認ウィンドウ.
            Event16042201ShopOrderEventPointConfirmAction.Args param = new Event16042201ShopOrderEventPointConfirmAction.Args(
                item,
                quantity,
                m_EventPoint
            );

            // GetAction runs in the add callback, after the confirmation action exists, so its
            // ConfirmedEvent can be subscribed.
            dispatcher.AddPopupAction<Event16042201ShopOrderEventPointConfirmAction>(param, (Action _) => {
                dispatcher.GetAction<Event16042201ShopOrderEventPointConfirmAction>()
                    .ConfirmedEvent += OnOrderConfirmed;
            });
        }

        private void OnOrderConfirmed(JsonDictionary item, int quantity)
        {
                JsonDictionary price = new JsonDictionary();
                string price_type = string.Empty;
                JsonDictionary priceData = (JsonDictionary)item["price"];
                if((int)priceData[Event16042201ShopPopupAction.PRICE_TYPE] > 0){
                    price_type = Event16042201ShopPopupAction.PRICE_TYPE;
                }
                // The Buy payload carries one entry, the total cost: unit price 300 and quantity 2
                // send 600 under PRICE_TYPE.
                price.AddObject(price_type, (int)((JsonDictionary)item["price"])[price_type] * quantity);

                Debug.Log("buy Item : " + (string)item["item_shop_id"]);

                engine.rpc.Call(Event16042201.Buy((int)item["item_shop_id"], quantity, price), (JsonObject result) =>
                {
                    OnBought(item, quantity, result);
                });
        }

        private void OnBought(JsonDictionary item, int quantity, JsonObject result)
        {
            // 購入完了.
            Event16042201ShopOrderResultAction.Args param = new Event16042201ShopOrderResultAction.Args(item, quantity);
            dispatcher.AddPopupAction<Event16042201ShopOrderResultAction>(param);

            // Refetching updates the held points and the stock shown on every row after the
            // purchase.
            StartItemShopGetLineup();

            m_EventPoint = quantity;
            m_isBought = true;
        }

        private void OnClickBackButton()
        {
            dispatcher.BroadcastEvent("OnEvent16042201ShopPopupClose");
            // The Result is handed back through RemoveSelf so the opener learns whether anything
            // was bought.
            RemoveSelf(new Result(m_isBought, m_EventPoint));
        }
    }
}
