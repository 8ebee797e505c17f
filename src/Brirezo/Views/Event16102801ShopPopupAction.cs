/*
 * Runs an event shop popup. On view load it fetches the lineup over RPC, shows the event point
 * balance and builds one row per lineup entry that passes CheckEveryoneId. Rows raise OrderEvent,
 * and orders priced in PRICE_TYPE open a confirm popup. Confirming sends a Buy RPC with the total
 * cost, then shows a result popup and refetches the lineup, which rebuilds the rows. The back
 * button broadcasts a close event and returns whether anything was bought, along with the last
 * balance.
 */
using Brirezo.Core;
using Brirezo.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Or.DI;
using Brirezo.Services;
using Brirezo.View.Event16102801;
using Or.Serialization;
using Brirezo.Commands;
using UniRx;
using Brirezo.Exclusion;

namespace Brirezo.Views
{
    public class Event16102801ShopPopupAction : Action<Event16102801ShopPopupView>
    {
        /// <summary>
        /// Price key used both to decide which orders proceed and to build the cost sent with Buy.
        /// </summary>
        private const string PRICE_TYPE = "40061002";
        private List<GameObject> _shopItems = new List<GameObject>();
        /// <summary>
        /// Balance from the latest lineup response; it is handed to rows, the confirm popup and the
        /// Result.
        /// </summary>
        private int m_EventPoint;
        /// <summary>
        /// Set once any purchase completes and never cleared while the popup is open.
        /// </summary>
        private bool m_isBought = false;

        public Event16102801ShopPopupAction()
        {
        }

        private void eventPointSet(int quantity)
        {
            m_EventPoint = quantity;
            view.eventPointCount.number = m_EventPoint;
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            Brirezo.Services.RpcService.Response response = engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Event16102801.GetLineup(), response);

            // The balance is set before rows are built because SetItem receives m_EventPoint.
            eventPointSet((int)response.result.dictionary["quantity"]);

            JsonCollection items = (JsonCollection)response.result.dictionary["lineup"];

            foreach (JsonObject item in items)
            {
                JsonDictionary dic = (JsonDictionary)item;
                // Entries whose item_shop_id fails the check get no row at all.
                if (!Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) continue;

                GameObject ShopItem = GameObject.Instantiate(view.ShopItem) as GameObject;
                ShopItem.GetComponent<Event16102801ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_TYPE);
                ShopItem.GetComponent<Event16102801ShopItem>().OrderEvent += OnOrder;
                // Passing false keeps the prefab's local layout rather than its world position.
                ShopItem.transform.SetParent(view.items.transform, false);
                _shopItems.Add(ShopItem);
            }

            // Subscribed once here; refreshes through OnGetLineup do not add another subscription.
            view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());

            yield break;
        }

        private void StartItemShopGetLineup()
        {
            // The loading modal opened here is closed when OnGetLineup receives the response.
            Or.DI.Container.Get<ModalService>().OpenLoading();
            engine.rpc.Call(Commands.Event16102801.GetLineup(), OnGetLineup);
        }

        private void OnGetLineup(JsonObject result)
        {
            Or.DI.Container.Get<ModalService>().CloseLoading();
            view.scrollRect.ResetPosition();
            // Old rows are destroyed before the new lineup is instantiated, so the list shows only
            // the fresh response.
            _shopItems.ForEach(GameObject.Destroy);

            JsonCollection items = (JsonCollection)result.dictionary["lineup"];
            eventPointSet((int)result.dictionary["quantity"]);

            foreach (JsonObject item in items)
            {
                JsonDictionary dic = (JsonDictionary)item;
                if (!Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) continue;

                GameObject ShopItem = GameObject.Instantiate(view.ShopItem) as GameObject;
                ShopItem.GetComponent<Event16102801ShopItem>().SetItem((JsonDictionary)item, m_EventPoint, PRICE_TYPE);
                ShopItem.GetComponent<Event16102801ShopItem>().OrderEvent += OnOrder;
                ShopItem.transform.SetParent(view.items.transform, false);
                _shopItems.Add(ShopItem);
            }
        }

        private void OnOrder(JsonDictionary item, int quantity)
        {
            JsonDictionary price = (JsonDictionary)item["price"];
            // Only items with a positive price under PRICE_TYPE reach the confirm popup; any other
            // order is ignored.
            if (price.ContainsKey(PRICE_TYPE) && (int)price[PRICE_TYPE] > 0)
            {
                OnOrderEventPoint(item, quantity);
                return;
            }
        }

        private void OnOrderEventPoint(JsonDictionary item, int quantity)
        {
            Event16102801ShopOrderEventPointConfirmAction.Args args = new Event16102801ShopOrderEventPointConfirmAction.Args(item, quantity, m_EventPoint);
            dispatcher.AddPopupAction<Event16102801ShopOrderEventPointConfirmAction>(args, (Action _) => {
                // ConfirmedEvent is hooked in the callback, after the popup action has been added
                // and can be fetched.
                dispatcher.GetAction<Event16102801ShopOrderEventPointConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
            }, null, true);
        }

        private void OnOrderConfirmed(JsonDictionary item, int quantity)
        {
            JsonDictionary priceUsed = new JsonDictionary(null);
            string priceType = string.Empty;
            if ((int)item["price"][PRICE_TYPE] > 0)
            {
                priceType = PRICE_TYPE;
            }

            // For example, a unit price of 100 and a quantity of 3 send {PRICE_TYPE: 300}.
            priceUsed.AddObject(priceType, ((int)item["price"][priceType] * quantity));

            engine.rpc.Call(Commands.Event16102801.Buy((int)item["item_shop_id"], quantity, priceUsed), delegate (JsonObject result) {
                OnBought(item, quantity, result);
            });
        }

        private void OnBought(JsonDictionary item, int quantity, JsonObject result)
        {
            Event16102801ShopOrderResultAction.Args args = new Event16102801ShopOrderResultAction.Args(item, quantity);
            dispatcher.AddPopupAction<Event16102801ShopOrderResultAction>(args);
            // Refetching refreshes the balance and the row states after a purchase.
            StartItemShopGetLineup();
            m_isBought = true;
        }

        private void OnClickBackButton()
        {
            dispatcher.BroadcastEvent("OnEvent16102801ShopPopupClose");
            // Returns the purchase flag together with the balance as of the last lineup fetch.
            RemoveSelf(new Result(m_isBought, this.m_EventPoint));
        }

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
    }
}
