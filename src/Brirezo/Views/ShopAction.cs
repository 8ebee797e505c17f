/*
 * Runs the shop screen. Loading refreshes shop 1 and ties the header close button to RemoveSelf.
 * Tabs built from shop data highlight the chosen tab and refresh that shop. An order from an item
 * row opens a confirmation popup picked by the price's currency key. A confirmation sends
 * ItemShop.Buy with the total price, then shows the result popup, refreshes the current shop and
 * broadcasts OnGlobalItemBought. m_isOrder and the raycast blocking on the header and tab groups
 * stop a second order until the popup callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Services;
using Or;
using Or.Serialization;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public partial class ShopAction : Action<ShopView>  
	{
		List<GameObject> _shopItems = new List<GameObject>();
		/// <summary>
		/// _currentShopId decides which tab starts highlighted and which shop OnBought refreshes.
		/// </summary>
		int _currentShopId = 1;
		const int SHOP_ID = 1;
		List<Brirezo.View.Shop.ShopEventTab> m_eventTabs = new List<Brirezo.View.Shop.ShopEventTab>();
        List<GameObject> m_shopTab = new List<GameObject>();
		private JsonCollection m_shops;
		private bool m_isOrder;

		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			yield return StartCoroutine(ShopRefresh(SHOP_ID));
			view.header.closeButton.onClick.AddListener(RemoveSelf);
		}

		IEnumerator MakeShopTabButton(JsonDictionary shop)
		{
			// A tab is created only while there are fewer tabs than shops. With 3 shops, a fourth
			// call adds nothing.
			if(m_shopTab.Count < m_shops.Count){
				var tabObj = Instantiate(view.eventTabPrefab) as GameObject;
				tabObj.transform.SetParent(view.tabGroup);
				var tab = tabObj.GetComponent<Brirezo.View.Shop.ShopEventTab>();
				tab.Initialize(shop);
				tab.OnClickEventTabButton += OnTabChange;
				m_eventTabs.Add(tab);
				m_shopTab.Add(tabObj);
				// The tab matching the current shop is highlighted and its new badge is cleared.
				if((int)shop["category"] == _currentShopId) {
					TabParamChange(tab, true);
				}
			}
			yield break;
		}

		#region パラメータ設定
		void TabParamChange (Brirezo.View.Shop.ShopEventTab tab, bool _isOn)
		{
			if(_isOn){
				tab.ShowOnButton();
				tab.setNewFlag(false);
			}else{
				tab.ShowOffButton();
			}
		}
		#endregion

		#region タブ切り替え
		void OnTabChange (int shopId)
		{
			// Every tab is visited, so only tabs whose category equals the clicked one end up
			// selected.
			foreach(var tab in m_eventTabs){
				if(tab.category == shopId){
					TabParamChange(tab, true);
				}else{
					TabParamChange(tab, false);
				}
			}
			StartCoroutine(ShopRefresh(shopId));
		}
		#endregion

		void OnOrder (JsonDictionary item, int quantity, JsonDictionary eventShop)
		{
			//強制連打排除？
			if(m_isOrder){
				return;
			}
			// Input on the header and tabs stays blocked until OrderPopupFinish restores it and
			// clears m_isOrder.
			view.headerGroup.blocksRaycasts = false;
			view.tabCanvasGroup.blocksRaycasts = false;
			m_isOrder = true;
			JsonDictionary price = item["price"].dictionary;
			// Magic is checked first here, unlike the display order in ShopItem. The item exchange
			// is chosen only when none of the three currency keys exists and the shop item's
			// item_id is a price key.
			if (price.ContainsKey("magic"))
			{
				OnOrderMagic(item, quantity);
			}

			else if (price.ContainsKey("money"))
			{
				OnOrderMoney(item, quantity);
			}

			else if (price.ContainsKey("battle_coin"))
			{
				OnOrderBattleCoin(item, quantity);
			} else if(eventShop != null && price.ContainsKey((string)eventShop["item"].dictionary["item_id"])) {
				OnOrderItem(item, quantity, eventShop);
			}
		}

		void OnOrderMagic (JsonDictionary item, int quantity)
		{
			var args = new ShopOrderMagicConfirmAction.Args(item, quantity);
			// Inside the callback given to AddPopupAction, input is re-enabled and
			// OnOrderConfirmed is subscribed to the confirm action fetched from the dispatcher.
			// The other three order methods follow the same pattern.
			dispatcher.AddPopupAction<ShopOrderMagicConfirmAction>(args, _ => {
				OrderPopupFinish();
				dispatcher.GetAction<ShopOrderMagicConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
			});
		}

		void OnOrderMoney (JsonDictionary item, int quantity)
		{
			var args = new ShopOrderMoneyConfirmAction.Args(item, quantity);
			dispatcher.AddPopupAction<ShopOrderMoneyConfirmAction>(args, _ => {
				OrderPopupFinish();
				dispatcher.GetAction<ShopOrderMoneyConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
			});
		}

		void OnOrderBattleCoin (JsonDictionary item, int quantity)
		{
			var args = new ShopOrderBattleCoinConfirmAction.Args(item, quantity);
			dispatcher.AddPopupAction<ShopOrderBattleCoinConfirmAction>(args, _ => {
				OrderPopupFinish();
				dispatcher.GetAction<ShopOrderBattleCoinConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
			});
		}

		void OnOrderItem (JsonDictionary item, int quantity, JsonDictionary eventShop)
		{
			var args = new ShopOrderItemConfirmAction.Args(item, quantity, eventShop);
			dispatcher.AddPopupAction<ShopOrderItemConfirmAction>(args, _ => {
				OrderPopupFinish();
				dispatcher.GetAction<ShopOrderItemConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
			});
		}

		void OrderPopupFinish()
		{
			view.tabCanvasGroup.blocksRaycasts = true;
			view.headerGroup.blocksRaycasts = true;
			m_isOrder = false;
		}

		void OnOrderConfirmed (JsonDictionary item, int quantity)
		{
			var paramPrice = new JsonDictionary(null);
			// Only the first price key is used, multiplied by quantity. For example, price {money:
			// 120} with quantity 3 sends {money: 360}.
			var key = ((JsonDictionary)item["price"]).Keys.First();
			paramPrice.AddObject(key, (int)item["price"][key] * quantity);

			// The RPC result, cast to a dictionary, drives OnBought.
			engine.rpc.Call(ItemShop.Buy((int)item["item_shop_id"], quantity, paramPrice), result => {
				OnBought(item, quantity, (JsonDictionary)result);
			});
		}

		void OnBought (JsonDictionary item, int quantity, JsonDictionary result)
		{
			JsonDictionary givenItem = null;
			// A single given entry is passed to the result popup. Equipments override items when
			// both have exactly one entry, and any other count leaves it null.
			if (result.ContainsKey("items") && result["items"].collection.Count == 1)
			{
				givenItem = result["items"][0].dictionary;
			}
			if (result.ContainsKey("equipments") && result["equipments"].collection.Count == 1)
			{
				givenItem = result["equipments"][0].dictionary;
			}
			
			var args = new ShopOrderResultAction.Args(item, quantity, givenItem);
			dispatcher.AddPopupAction<ShopOrderResultAction>(args);
			
			// The current shop is refreshed after the result popup is queued, and other actions
			// are then notified of the purchase.
			StartCoroutine(ShopRefresh(_currentShopId));
			dispatcher.BroadcastEvent("OnGlobalItemBought");
		}
		
		private void OnViewRemove()
		{
			// Other actions are notified through OnShopViewRemove when this view is removed.
			dispatcher.BroadcastEvent("OnShopViewRemove");
		}
	}

}
