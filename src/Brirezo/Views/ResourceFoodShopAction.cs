/*
 * Lets the user buy food for a stage. It shows the food the stage needs and the food owned, and
 * plus and minus buttons step through lineup entries. The lineup is filtered to entries that fit
 * the remaining food capacity, rounded up to a multiple of 500. Buying opens a confirmation popup,
 * and the item button opens an item popup. When either popup closes, the view is removed if food
 * now meets the stage's need; otherwise it is rebuilt from fresh resources. View load waits until
 * the lineup is built.
 */
using System.Collections;
using Or.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Types;
using System.Linq;
using Brirezo.Core;
using System.Collections.Generic;

namespace Brirezo.Views
{
	public class ResourceFoodShopAction : Core.Action<ResourceFoodShopView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary foodLineup;
			public readonly JsonDictionary stageInfo;

			public Args( JsonDictionary foodLineup , JsonDictionary stageInfo )
			{
				this.stageInfo = stageInfo;
				this.foodLineup = foodLineup;
			}
		}

		private UserResource m_userResource;
		private Args m_args;
		private bool m_loaded;

		private List<JsonObject> m_foodShop;
		private JsonDictionary m_selectFoodShop;
		/// <summary>
		/// Kept across rebuilds, so Initialize after a purchase keeps the same position, clamped if
		/// the list shrank.
		/// </summary>
		private int m_selectIndex = 0;
		
		protected override IEnumerator OnViewLoad( ViewLoadEvent eventData )
		{
			m_args = eventData.args as Args;
			Initialize();

			// Initialize sets m_loaded synchronously through GetFoodShops, so the loop finds it
			// already true.
			while (!m_loaded)
			{
				yield return null;
			}
		}

		private void OnViewAdd()
		{
			SetListener();
		}

		private void Initialize()
		{
			m_userResource = engine.user.resource;

			view.foodNeedCount.text = m_args.stageInfo["need_resource"]["food"].ToString();
			view.foodHaveCount.text = m_userResource.food.ToString();

			//購入リソースリスト取得
			GetFoodShops();
		}
		
		private void GetFoodShops()
		{
			JsonCollection foodLineup = (JsonCollection)m_args.foodLineup["1000"];
			// Remaining capacity is rounded up to the next multiple of 500. E.g. max 3000 and
			// owned 1200 gives 1800, raised to 2000, so a 2000 entry still shows.
			int restFoodCount = (int)m_userResource.maxFood - (int)m_userResource.food;

			if(restFoodCount % 500 !=0)
			{
				restFoodCount += 500-(restFoodCount%500);
			}

			//所持出来るリソースを超えた物を上から消してリストにする
			m_foodShop = foodLineup.Where (i => (int)i ["food"] <= restFoodCount ).ToList ();
			// At least one entry must fit: an empty list makes the index -1, and the lookup below
			// throws.
			if(m_selectIndex >= m_foodShop.Count)
			{
				m_selectIndex = m_foodShop.Count - 1;
			}

			m_selectFoodShop = (JsonDictionary)m_foodShop [m_selectIndex];
			view.buyCount.text = m_selectFoodShop ["food"].ToString ();
			view.magicNeedCount.text = m_selectFoodShop ["consume_magic"].ToString ();
			ActiveButtons ();
			m_loaded = true;
		}

		private void ActiveButtons()
		{
			// Minus is enabled only above the first entry and plus only below the last; a single
			// entry disables both.
			if(m_foodShop.Count == 1)
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = false;
			}else if(m_selectIndex== 0)
			{
				view.minusButton.interactable = false;
				view.plusButton.interactable = true;
			}else if(m_selectIndex == m_foodShop.Count-1)
			{
				view.plusButton.interactable = false;
				view.minusButton.interactable = true;
			}else
			{
				view.plusButton.interactable = true;
				view.minusButton.interactable = true;
			}
		}

		private void SetListener()
		{
			//マイナスボタン
			view.minusButton.onClick.AddListener (() => {
				OnClickMinusButton();
			});
			//プラスボタン
			view.plusButton.onClick.AddListener (() => {
				OnClickPlusButton();
			});
			//購入ボタン
			view.replaceButton.onClick.AddListener (() => {
				OnClickReplaceButton();
			});
			//クローズボタン
			view.header.closeButton.onClick.AddListener(() => {
				RemoveSelf ();
			});
			//ItemButton
			view.ItemButton.onClick.AddListener (() => {
				OnClickItemButton();
			});
		}
			
		private void OnClickItemButton()
		{
			ItemAction.Args args = new ItemAction.Args( "supply" , "food" , true );
			dispatcher.AddPopupAction<ItemAction>( args , null , (result) => 
				{
					// Resources are reread after the item popup closes. Food is compared as a long
					// against the stage's need_resource.food, the same check used after a
					// purchase.
					m_userResource = engine.user.resource;

					//足りていれば画面を抜け戦闘へ、足りていなければ再表示
					if ( m_userResource.food >= (long)m_args.stageInfo["need_resource"]["food"] )
					{
						RemoveSelf();
					}else
					{
						Initialize();
						view.replaceButton.interactable = true;
					}
				} ,true );
		}

		private void OnClickMinusButton()
		{
			if(m_selectIndex == 0)
			{
				view.minusButton.interactable = false;
				return;
			}
			m_selectIndex--;

			m_selectFoodShop = (JsonDictionary)m_foodShop [m_selectIndex];
			view.buyCount.text = m_selectFoodShop ["food"].ToString ();
			view.magicNeedCount.text = m_selectFoodShop ["consume_magic"].ToString ();
			ActiveButtons ();
		}

		private void OnClickPlusButton()
		{
			if(m_selectIndex == m_foodShop.Count-1)
			{
				view.plusButton.interactable = false;
				return;
			}
			m_selectIndex++;

			m_selectFoodShop = (JsonDictionary)m_foodShop [m_selectIndex];
			view.buyCount.text = m_selectFoodShop ["food"].ToString ();
			view.magicNeedCount.text = m_selectFoodShop ["consume_magic"].ToString ();
			ActiveButtons ();
		}

		private void OnClickReplaceButton()
		{
			// Disabled while the confirmation popup is open, and re-enabled only on the rebuild
			// path.
			view.replaceButton.interactable = false;

			ResourceFoodShopConfirmationAction.Args args = new ResourceFoodShopConfirmationAction.Args( m_selectFoodShop );
			dispatcher.AddPopupAction<ResourceFoodShopConfirmationAction>( args , null , (result) =>
				{
					m_userResource = engine.user.resource;

					//足りていれば画面を抜け戦闘へ、足りていなければ再表示
					if ( m_userResource.food >= (long)m_args.stageInfo["need_resource"]["food"] )
					{
						RemoveSelf();
					}else
					{
						Initialize();
						view.replaceButton.interactable = true;
					}
				} ,true );
		}
	}
}
