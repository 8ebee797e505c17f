/*
 * Shows a popup where the player picks a food pack from shop lineup 1000 and opens a confirm popup
 * for it. Only packs whose food amount fits the room left under the food cap are offered.
 * OnViewLoad fetches the lineup over RPC and calls Initialize, which fills the need and have
 * counts. GetFoodShops then filters the packs, clamps the selection and sets m_loaded, which the
 * load coroutine waits on. The minus and plus buttons move m_selectIndex and refresh the labels
 * and button states. When the confirm popup closes, this popup closes if food now meets the need,
 * otherwise it rebuilds the list from the refreshed resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Helpers;
using Or.Serialization;
using UniRx;
using UniLinq;

namespace Brirezo.Views
{
	public class Event16052701FoodShopAction : Brirezo.Core.Action<Event16052701FoodShopView>
	{
		//-------------------------------------------------------------
		// ActionArgs
		//-------------------------------------------------------------
		public class Args : Brirezo.Core.ActionArgs
		{
			/// <summary>
			/// Food amount the caller requires, compared with the user's food after each confirm
			/// popup closes.
			/// </summary>
			public readonly int need_resource;

			public Args (int need_resource)
			{
				this.need_resource = need_resource;
			}
		}
		UserResource m_userResource;
		JsonDictionary m_foodShops;
		Args m_args;
		bool m_loaded;
		List<JsonObject> m_foodShop;
		JsonDictionary m_selectFoodShop;
		int m_selectIndex;

		protected  override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			RpcService.Response response = engine.rpc.ObtainResponse();
			int[] shopId = new[] { 1000 };
			yield return engine.rpc.CallWait(Resource.GetShopLineup(shopId), response);
			m_foodShops = (JsonDictionary)response.result;
			Initialize();

			// GetFoodShops sets m_loaded synchronously inside Initialize, so this loop normally
			// ends at once.
			while(!m_loaded)
			{
				yield return null;
			}
		}

		void OnViewAdd()
		{
			SetListener();
		}

		void Initialize()
		{
			m_userResource = engine.user.resource;
			view.foodNeedCount.text = m_args.need_resource.ToString();
			view.foodHaveCount.text = m_userResource.food.ToString();
			GetFoodShops();
		}

		void GetFoodShops()
		{
			JsonCollection data = (JsonCollection)m_foodShops["1000"];
			// The free room is rounded up to a multiple of 500 before filtering, e.g. maxFood 3000
			// and food 1800 give 1200, remainder 200, so 300 is added and packs up to 1500 food
			// are kept.
			int restFoodCount = (int)m_userResource.maxFood - (int)m_userResource.food;
			if(restFoodCount % 500 != 0)
			{
				restFoodCount += 500 - (restFoodCount % 500);
			}
			m_foodShop = data.Where(i => (int)i["food"] <= restFoodCount).ToList();
			// After a rebuild the list may be shorter, so an out-of-range selection is pulled back
			// to the last pack; an index still in range is kept.
			if(m_selectIndex >= m_foodShop.Count)
			{
				m_selectIndex = Math.Max(0, m_foodShop.Count - 1);
			}
			m_selectFoodShop = (JsonDictionary)m_foodShop[m_selectIndex];
			view.buyCount.text = m_selectFoodShop["food"].ToString();
			view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();
			ActiveButtons();
			m_loaded = true;
		}

		/// <summary>
		/// Disables minus on the first pack and plus on the last, and both when only one pack is
		/// offered.
		/// </summary>
		void ActiveButtons()
		{
			if(m_foodShop.Count == 1)
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = false;
			}
			else if(m_selectIndex == 0)
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = true;
			}
			else if(m_selectIndex == (m_foodShop.Count-1))
			{
				view.plusButton.interactable = false;
				view.minusButton.interactable = true;
			}
			else
			{
				view.plusButton.interactable = true;
				view.minusButton.interactable = true;
			}
		}

		void SetListener()
		{
			view.minusButton.onClick.AddListener(()=>{OnClickMinusButton();});
			view.plusButton.onClick.AddListener(()=>{OnClickPlusButton();});
			view.replaceButton.onClick.AddListener(()=>{OnClickReplaceButton();});
			view.header.closeButton.onClick.AddListener(()=>{RemoveSelf();});
		}

		void OnClickMinusButton()
		{
			// At the first pack there is nothing to step to, so only the button state is
			// corrected.
			if(m_selectIndex == 0)
			{
				view.minusButton.interactable = false;
				return;
			}
			m_selectIndex -= 1;
			m_selectFoodShop = (JsonDictionary)m_foodShop[m_selectIndex];
			view.buyCount.text = m_selectFoodShop["food"].ToString();
			view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();
			ActiveButtons();
		}

		void OnClickPlusButton()
		{
			if(m_selectIndex == (m_foodShop.Count-1))
			{
				view.plusButton.interactable = false;
				return;
			}
			m_selectIndex += 1;
			m_selectFoodShop = (JsonDictionary)m_foodShop[m_selectIndex];
			view.buyCount.text = m_selectFoodShop["food"].ToString();
			view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();
			ActiveButtons();
		}

		void OnClickReplaceButton()
		{
			// Disabled so the confirm popup cannot be opened twice; it is re-enabled only if this
			// popup stays open.
			view.replaceButton.interactable = false;
			Event16052701FoodShopConfirmAction.Args args = new Event16052701FoodShopConfirmAction.Args(m_selectFoodShop);
			dispatcher.AddPopupAction<Event16052701FoodShopConfirmAction>(args, null, (r)=>{
				// Resources are read again because the confirm popup may have spent magic and
				// added food.
				m_userResource = engine.user.resource;
				if(m_userResource.food >= m_args.need_resource)
				{
					RemoveSelf();
				}
				else
				{
					// Recomputes the counts and the filtered list against the new food total,
					// keeping the current index where it still fits.
					Initialize();
					view.replaceButton.interactable = true;
				}
			});
		}
	}
}
