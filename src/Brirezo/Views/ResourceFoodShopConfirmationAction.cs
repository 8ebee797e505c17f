/*
 * Confirms buying one food lineup entry and shows the food it adds. If owned magic covers the
 * entry's cost, the sufficiency panel is shown; otherwise the shortage panel is shown with the
 * magic owned. The sufficiency button sends a resource-buy RPC and closes the popup when it
 * answers. The shortage button opens the Apple shop on the APPSTORE platform or the magic shop
 * otherwise, and closes this popup when that shop closes.
 */
using System.Collections;
using Or.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Core;

namespace Brirezo.Views
{
	public class ResourceFoodShopConfirmationAction : Core.Action<ResourceFoodShopConfirmationView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary selectFoodShop;

			public Args( JsonDictionary selectFoodShop )
			{
				this.selectFoodShop = selectFoodShop;
			}
		}

		private Args m_args;
		private UserResource m_userResource;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			Initialize();
			yield break;
		}
		private void OnViewAdd()
		{
			SetListener ();
		}

		private void Initialize()
		{
			m_userResource = engine.user.resource;
			view.foodCount.text = "+" + (string)m_args.selectFoodShop["food"];

			// Magic exactly equal to the cost counts as enough; e.g. 100 owned for a cost of 100
			// shows the sufficiency panel.
			if(m_userResource.magic >= (int)m_args.selectFoodShop["consume_magic"])
			{
				view.sufficiency.gameObject.SetActive (true);
				view.shortage.gameObject.SetActive (false);
				view.sufficiency.needMagicCount.text = m_args.selectFoodShop ["consume_magic"].ToString ();
			}else
			{
				view.sufficiency.gameObject.SetActive (false);
				view.shortage.gameObject.SetActive (true);
				view.shortage.needMagicCount.text = m_args.selectFoodShop ["consume_magic"].ToString ();
				view.shortage.haveMagicCount.text = m_userResource.magic.ToString ();
			}
		}

		private void SetListener()
		{
			//マジック購入ボタン
			view.sufficiency.button.onClick.AddListener (() => {
				OnClickResourceBuyButton();
			});

			//SP購入ボタン
			view.shortage.button.onClick.AddListener (() => {
				OnClickSpBuyButton();
			});
			//クローズボタン
			view.header.closeButton.onClick.AddListener(() => {
				RemoveSelf ();
			});
		}

		private void OnClickResourceBuyButton()
		{
			// Disabled before the RPC, so a second click cannot send another purchase while it
			// runs.
			view.sufficiency.button.interactable = false;

			ResourceBuy();
		}

		private void ResourceBuy()
		{
			JsonDictionary selectApStore = m_args.selectFoodShop;
			// Sends the entry's goods id and magic cost; the response is not examined before the
			// popup closes.
			engine.rpc.Call ( Resource.Buy( (int)selectApStore["resource_goods_id"] , (int)selectApStore["consume_magic"] ) , OnRpcResourceBuy );
		}
		
		private void OnRpcResourceBuy(JsonObject result)
		{
			RemoveSelf ();
		}

		private void OnClickSpBuyButton()
		{
			view.shortage.button.interactable = false;

			if( engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.AddPopupAction<AppleShopAction>( null , null , ( res )=> { RemoveSelf(); } , true );
			}else
			{
				dispatcher.AddPopupAction<MagicShopAction>( null , null , ( res )=> { RemoveSelf(); } , true );
            }
		}
	}
}
