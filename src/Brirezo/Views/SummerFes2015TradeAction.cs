/*
 * Shows the event exchange shop. On load it fetches the lineup, shows the currency count, and
 * creates one shop-item instance per lineup entry under view.items, each forwarding its OrderEvent
 * to OnOrder. An order opens a confirm popup. Confirming sends a buy request whose payment holds
 * the first price currency times the quantity. A successful buy shows a result popup and refetches
 * the lineup, which destroys the item instances and builds them again.
 */
using Or.DI;
using System;
using Brirezo.Core;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Net;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Or.Serialization;
using Brirezo.View.Shop;
using UniLinq;

namespace Brirezo.Views
{
    public class SummerFes2015TradeAction : Brirezo.Core.Action<SummerFes2015TradeView>
    {
        /// <summary>
        /// Instances created at load and by OnGetLineup; OnGetLineup destroys them before building
        /// the new ones.
        /// </summary>
        private List<GameObject> _shopItems = new List<GameObject>();

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event15073101.GetLineup(), response);

            var data = (JsonDictionary)response.result;

            // エラーチェック
            if(EventErrorChecker.CheckErrorIfOpenAlert(data, OnErrorHandler)) {
                // On error no items are built and the home and top listeners are not attached;
                // OnErrorHandler leaves the screen.
                yield break;
            }

            var lineup = (JsonCollection)data["lineup"];

            view.mableQuantity.number = (int)data["quantity"];

            foreach (var item in lineup) {
                var instance = (GameObject)GameObject.Instantiate(view.ShopItem);
                instance.GetComponent<SummerFes2015TradeShopItem>().SetItem((JsonDictionary)item);
                instance.GetComponent<SummerFes2015TradeShopItem>().OrderEvent += OnOrder;
                // Passing false keeps the prefab's local layout instead of its world position.
                instance.transform.SetParent(view.items.transform, false);
                _shopItems.Add(instance);
            }

            view.homeButton.onClick.AddListener(OnClickHome);
            view.topButton.onClick.AddListener(OnClickTop);
        }

        private void OnErrorHandler() {
            dispatcher.MoveAction<MypageAction>();
            Container.Get<ModalService>().CloseAlert();
        }

        private void OnClickHome()
        {
            dispatcher.MoveAction<MypageAction>();
        }

        private void OnClickTop()
        {
            dispatcher.MoveAction<SummerFes2015Action>();
        }

        private void StartItemShopGetLineup() {
            Container.Get<ModalService>().OpenLoading();
            engine.rpc.Call(Event15073101.GetLineup(), OnGetLineup);
        }

        /// <summary>
        /// Closes loading, resets the scroll and destroys the old items before the error check, so
        /// an error leaves the list empty.
        /// </summary>
        private void OnGetLineup(JsonObject result) {
            Container.Get<ModalService>().CloseLoading(false);
            view.scrollRect.ResetPosition();
            _shopItems.ForEach(Destroy);
            var resultJson = (JsonDictionary)result;

            if(EventErrorChecker.CheckErrorIfOpenAlert(resultJson, OnErrorHandler)) {
                return;
            }

            var lineup = (JsonCollection)resultJson["lineup"];
            view.mableQuantity.number = (int)resultJson["quantity"];
            foreach (var item in lineup) {
                var instance = (GameObject)GameObject.Instantiate(view.ShopItem);
                instance.GetComponent<SummerFes2015TradeShopItem>().SetItem((JsonDictionary)item);
                instance.GetComponent<SummerFes2015TradeShopItem>().OrderEvent += OnOrder;
                instance.transform.SetParent(view.items.transform, false);
                _shopItems.Add(instance);
            }
        }

        /// <summary>
        /// Passes the currency count currently shown as the money the confirm popup compares
        /// against the total.
        /// </summary>
        private void OnOrder(JsonDictionary item, int quantity) {
             dispatcher.AddPopupAction < SummerFes2015TradeConfirmAction>(
                new SummerFes2015TradeConfirmAction.Args(item, quantity, view.mableQuantity.number),
                _ => dispatcher.GetAction<SummerFes2015TradeConfirmAction>().ConfirmedEvent += OnOrderConfirmed
            );
        }

        /// <summary>
        /// The payment uses the first key of the price dictionary with price times quantity. For
        /// example, price {k: 50} and quantity 3 give {k: 150}.
        /// </summary>
        private void OnOrderConfirmed(JsonDictionary item, int quantity) {
            var submit = new JsonDictionary(null);
            var coin = ((JsonDictionary)item["price"]).Keys.First();
            submit.AddObject(coin, (int)item["price"][coin]*quantity);

            engine.rpc.Call(
                Event15073101.Buy((int)item["item_shop_id"], quantity, submit),
                result => OnBought(item, quantity, result)
            );
        }

        /// <summary>
        /// On success it shows the result popup and then refetches the lineup, which also refreshes
        /// the currency count.
        /// </summary>
        private void OnBought(JsonDictionary item, int quantity, JsonObject result) {

            var resultJson = (JsonDictionary)result;

            // エラー処理
            if(EventErrorChecker.CheckErrorIfOpenAlert(resultJson, OnErrorHandler)) {
                return;
            }

            var args = new SummerFes2015TradeResultAction.Args(item, quantity);
            dispatcher.AddPopupAction<SummerFes2015TradeResultAction>(args);

            // 結果表示した後にアイテムリスト更新
            StartItemShopGetLineup();
        }

        private void OnViewAdd()
        {
		}

		private void OnViewRemove()
        {
		}
    }
}
