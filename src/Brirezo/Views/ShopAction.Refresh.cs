using System.Collections;
using UnityEngine;
using Brirezo.Commands;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Views
{
	public partial class ShopAction
	{
		/// <summary>
		/// Reads the shop list (making the tabs not made yet), then shows the lineup of the shop
		/// whose category is shopId in place of the rows shown before, and resets its new marks.
		/// </summary>
		IEnumerator ShopRefresh(int shopId)
		{
			_currentShopId = shopId;
			Container.Get<ModalService>().OpenLoading();

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(ItemShop.GetShops(), response);
			m_shops = (JsonCollection)response.result;
			JsonDictionary shop = null;
			foreach (JsonObject i in m_shops)
			{
				var dic = (JsonDictionary)i;
				yield return StartCoroutine(MakeShopTabButton(dic));
				if ((int)dic["category"] == shopId)
				{
					shop = dic;
				}
			}

			response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(ItemShop.GetLineup(shopId), response);
			_shopItems.ForEach(Destroy);
			_shopItems.Clear();
			view.scrollRect.ResetPosition();
			foreach (JsonObject item in (JsonCollection)response.result)
			{
				var obj = Instantiate(view.ShopItem) as GameObject;
				obj.transform.SetParent(view.items.transform, false);
				var shopItem = obj.GetComponent<Brirezo.View.Shop.ShopItem>();
				shopItem.SetItem((JsonDictionary)item, shop);
				shopItem.OrderEvent += OnOrder;
				_shopItems.Add(obj);
			}

			engine.rpc.Call(ItemShop.ResetNews(new int[] { shopId }));
			Container.Get<ModalService>().CloseLoading();
		}
	}
}
