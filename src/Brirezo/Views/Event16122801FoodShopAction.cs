/*
 * Runs a popup where the player picks a food purchase from a shop lineup and passes it to a
 * confirm popup. OnViewLoad fetches the lineup over RPC. Initialize then fills the counts, and
 * GetFoodShops keeps only the entries that fit the player's free food capacity and shows the
 * selected one. The minus and plus buttons step m_selectIndex through that filtered list, and
 * ActiveButtons keeps their interactable state matched to the list ends. When the confirm popup
 * closes, the view closes itself if enough food is now held, or refreshes and stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Types;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;

namespace Brirezo.Views
{
	public class Event16122801FoodShopAction : global::Brirezo.Core.Action<Event16122801FoodShopView>
	{
		public class Args : global::Brirezo.Core.ActionArgs
		{
			/// <summary>
			/// Food amount the caller requires; after each purchase it is compared with the held
			/// food to decide whether to close.
			/// </summary>
			public readonly int need_resource;
			
			public Args( int need_resource )
			{
				this.need_resource = need_resource;
			}
		}
		
		private global::Brirezo.Models.UserResource m_userResource;
		private Or.Serialization.JsonDictionary m_foodShops;
		private Event16122801FoodShopAction.Args m_args;
		private bool m_loaded;
		private System.Collections.Generic.List<Or.Serialization.JsonObject> m_foodShop;
		private Or.Serialization.JsonDictionary m_selectFoodShop;
		/// <summary>
		/// Position in m_foodShop of the shown entry; it starts at 0 and is kept when Initialize
		/// runs again.
		/// </summary>
		private int m_selectIndex;

		protected override System.Collections.IEnumerator OnViewLoad (global::Brirezo.Core.ViewLoadEvent eventData)
		{
			m_args = eventData.args as Event16122801FoodShopAction.Args;

			global::Brirezo.Services.RpcService.Response response = engine.rpc.ObtainResponse();
			int[] shopId = new int[]{1000};
			yield return engine.rpc.CallWait( global::Brirezo.Commands.Resource.GetShopLineup( shopId ), response );
			m_foodShops = (Or.Serialization.JsonDictionary)response.result;

			Initialize();
			
			// Holds the view load open until GetFoodShops sets m_loaded, which happens
			// synchronously inside Initialize above.
			while (!m_loaded) {
				yield return null;
			}
		}

		private void OnViewAdd()
		{
			// Listeners are added here rather than in Initialize, so the repeated Initialize calls
			// after each purchase do not add them again.
			SetListener();
		}

		private void Initialize()
		{
			m_userResource = engine.user.resource;

			view.foodNeedCount.text = m_args.need_resource.ToString();
			view.foodHaveCount.text = m_userResource.food.ToString();

			GetFoodShops();
		}

		private void GetFoodShops()
		{
			Or.Serialization.JsonCollection lineup = (Or.Serialization.JsonCollection)m_foodShops["1000"];
			// Free capacity is rounded up to the next multiple of 500, so an entry that slightly
			// overfills is still offered: maxFood 2000 and food 1300 give 700, remainder 200, so
			// 300 is added for 1000.
			int restFoodCount = (int)m_userResource.maxFood - (int)m_userResource.food;
			if( restFoodCount % 500 != 0 )
				restFoodCount += 500 - restFoodCount % 500;

			// Keeps the lineup entries whose food amount is at most the rounded capacity, in
			// lineup order.
			m_foodShop = UniLinq.Enumerable.ToList( UniLinq.Enumerable.Where( lineup, i => (int)i["food"] <= restFoodCount ));

			m_selectFoodShop = (Or.Serialization.JsonDictionary)m_foodShop[m_selectIndex];
			
			view.buyCount.text = m_selectFoodShop["food"].ToString();
			view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();

			ActiveButtons();

			m_loaded = true;
		}

		private void ActiveButtons()
		{
			// With one entry both steppers are off; at either end only the button pointing inward
			// stays on.
			if( m_foodShop.Count == 1 )
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = false;
			}
			else if( 0 == m_selectIndex )
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = true;
			}
			else if( m_selectIndex == m_foodShop.Count - 1 )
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
		
		private void SetListener()
		{
			view.minusButton.onClick.AddListener( () => OnClickMinusButton() );
			view.plusButton.onClick.AddListener( () => OnClickPlusButton() );
			view.replaceButton.onClick.AddListener( () => OnClickReplaceButton() );
			view.header.closeButton.onClick.AddListener( () => RemoveSelf() );
		}

		private void OnClickMinusButton()
		{
			// Guard for a press at the first entry: the button is disabled instead of moving.
			if( m_selectIndex == 0 )
			{
				view.minusButton.interactable = false;
				return;
			}
			else
			{
				m_selectIndex--;
				m_selectFoodShop = (Or.Serialization.JsonDictionary)m_foodShop[m_selectIndex];
				view.buyCount.text = m_selectFoodShop["food"].ToString();
				view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();

				ActiveButtons();
			}
		}

		private void OnClickPlusButton()
		{
			if( m_selectIndex == m_foodShop.Count - 1 )
			{
				view.plusButton.interactable = false;
				return;
			}
			else
			{
				m_selectIndex++;
				m_selectFoodShop = (Or.Serialization.JsonDictionary)m_foodShop[m_selectIndex];
				view.buyCount.text = m_selectFoodShop["food"].ToString();
				view.magicNeedCount.text = m_selectFoodShop["consume_magic"].ToString();

				ActiveButtons();
			}
		}

		private void OnClickReplaceButton()
		{
			// Disabled so a second press cannot open another confirm popup; it is re-enabled only
			// if this view stays open.
			view.replaceButton.interactable = false;

			Event16122801FoodShopConfirmAction.Args args = new Event16122801FoodShopConfirmAction.Args( m_selectFoodShop );

		    dispatcher.AddPopupAction<Event16122801FoodShopConfirmAction>( args, null, result =>
		    {
				// Re-reads the resource because the purchase may have changed it; if food is still
				// short, Initialize filters the lineup again against the new amount.
				m_userResource = engine.user.resource;
				if( m_args.need_resource <= m_userResource.food )
					RemoveSelf();
				else
				{
					Initialize();
					view.replaceButton.interactable = true;
				}
			});
		}
	}
}
