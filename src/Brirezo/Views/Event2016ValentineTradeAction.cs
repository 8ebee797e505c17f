/*
 * Runs the chocolate exchange screen. On load it waits for the lineup RPC, stores the chocolate
 * balance, builds one TradeItem row for each lineup entry that passes the item exclusion check,
 * and wires top, back and close to move to Event2016ValentineAction. An order goes from a row
 * click to OnOrder, then to a confirm popup given the price and balance. On confirm, a Buy RPC is
 * sent with the total price, and on reply a result popup opens along with a fresh lineup fetch
 * that replaces the rows. m_tradeItems holds the built rows so a refresh can remove them.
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
using Brirezo.Exclusion.Everyone;
namespace Brirezo.Views
{
    public class Event2016ValentineTradeAction : Action<Event2016ValentineTradeView>
    {
        /// <summary>
        /// Last balance seen, passed to the confirm popup as the spending limit. It keeps its old
        /// value when a response lacks choco_count.
        /// </summary>
        private long m_chocoCount;
        private List<GameObject> m_tradeItems = new List<GameObject> ();

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            var response = engine.rpc.ObtainResponse ();
            // Waits until the lineup response has been filled in.
            yield return engine.rpc.CallWait (Event16012901.GetLineup (), response);
            if (response.result.dictionary.ContainsKey("choco_count")){
                m_chocoCount = (long)response.result.dictionary["choco_count"];
            }
            if (response.result.dictionary.ContainsKey("lineup")) {
                var items = (JsonCollection)response.result.dictionary ["lineup"];
                foreach (var item in items){
                    var dic = (JsonDictionary)item;
                    // Entries for which the check returns false are skipped and never shown.
                    if (! Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])){
                        continue;
                    }
                    var tradeItem = Object.Instantiate(view.tradeItem);
                    // Each row compares its price against the balance in this same response.
                    tradeItem.GetComponent<Event2016Valentine.TradeItem>().SetItem((JsonDictionary)item, (long)response.result.dictionary["choco_count"]);
                    tradeItem.GetComponent<Event2016Valentine.TradeItem>().OrderEvent += OnOrder;
                    // Passing false keeps the prefab's local layout relative to the list
                    // container.
                    tradeItem.transform.SetParent(view.items.transform, false);
                    m_tradeItems.Add(tradeItem);
                }
            }
            view.chocoCount.text = m_chocoCount.ToString();

            view.topButton.OnClickAsObservable().Subscribe(_ => {
                dispatcher.MoveAction<Event2016ValentineAction> ();
            });
            view.header.backButton.OnClickAsObservable().Subscribe(_ => {
                dispatcher.MoveAction<Event2016ValentineAction> ();
            });
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => {
                dispatcher.MoveAction<Event2016ValentineAction> ();
            });
            yield break;
        }

        void StartItemShopGetLineup ()
        {
            // Shows a loading indicator that OnGetLineup closes once the rows are rebuilt.
            Container.Get<ModalService> ().OpenLoading ();
            engine.rpc.Call (Event16012901.GetLineup (), OnGetLineup);
        }

        void OnGetLineup (JsonObject result)
        {
            if (result.dictionary.ContainsKey("choco_count")){
                m_chocoCount = (long)result.dictionary["choco_count"];
            }
            view.scrollRect.ResetPosition ();
            // Removes the rows built earlier before new ones are created.
            m_tradeItems.ForEach (Object.Destroy);
            if (result.dictionary.ContainsKey ("lineup")) {
                var items = (JsonCollection)result.dictionary ["lineup"];
                foreach (JsonObject item in items) {
                    var dic = (JsonDictionary)item;
                    if (! Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])){
                        continue;
                    }
                    var tradeItem = Object.Instantiate (view.tradeItem);
                    tradeItem.GetComponent<Event2016Valentine.TradeItem>().SetItem ((JsonDictionary)item, (long)result.dictionary ["choco_count"]);
                    tradeItem.GetComponent<Event2016Valentine.TradeItem>().OrderEvent += OnOrder;
                    tradeItem.transform.SetParent (view.items.transform, false);
                    m_tradeItems.Add (tradeItem);
                }
            }
            view.chocoCount.text = m_chocoCount.ToString();
            Container.Get<ModalService> ().CloseLoading ();
        }

        /// <summary>
        /// Rows always send quantity 1, which the call widens to long.
        /// </summary>
        void OnOrder (JsonDictionary item, int quantity)
        {
            Container.Get<ModalService> ().OpenLoading ();
            OnOrderItem (item, quantity);
        }

        void OnOrderItem(JsonDictionary item, long quantity)
        {
            var confirmArgs = new Event2016ValentineTradeOrderConfirmAction.Args (item, quantity, m_chocoCount);
            // Subscribes in the add callback so the handler attaches to the popup instance just
            // created.
            dispatcher.AddPopupAction<Event2016ValentineTradeOrderConfirmAction> (confirmArgs, _ => {
                dispatcher.GetAction<Event2016ValentineTradeOrderConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
            });
            // Loading closes as soon as the popup is requested, not after confirmation.
            Container.Get<ModalService> ().CloseLoading ();
        }

        void OnOrderConfirmed (JsonDictionary item, long quantity)
        {
            // Total cost, for example price 1200 times quantity 1 equals 1200.
            long priceItem = (long)item["price"] * quantity;
            // The reply is not inspected; any completion goes to OnBought.
            engine.rpc.Call (Event16012901.Buy ((int)item["item_shop_id"], priceItem), (result) => 
                {
                    OnBought (item, quantity, result);
                }
            );
        }
        void OnBought(JsonDictionary item, long quantity, JsonObject result)
        {
            var resultArgs = new Event2016ValentineTradeOrderResultAction.Args (item);
            dispatcher.AddPopupAction<Event2016ValentineTradeOrderResultAction> (resultArgs);
            // Refetching updates the balance and stock, so the rows reflect the purchase.
            StartItemShopGetLineup ();
        }

        void OnViewAdd ()
        {
        }

        void OnViewRemove ()
        {
        }
    }
}
