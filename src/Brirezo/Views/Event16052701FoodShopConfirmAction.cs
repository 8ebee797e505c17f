/*
 * Confirm popup for the one food pack passed in Args. It shows the food gained, then picks a panel
 * by whether the user's magic covers the pack's consume_magic. The sufficiency panel shows the
 * cost and a buy button. The shortage panel shows both the cost and the magic held. Buying sends
 * Resource.Buy with the pack's resource_goods_id and cost, and the popup closes when the RPC
 * returns. The shortage button opens the App Store shop or the magic shop by platform and closes
 * this popup once that shop closes. Closing hands control back to the caller's popup callback.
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
using Brirezo.Types;
using Brirezo;
using UniRx;
using Or.Serialization;

namespace Brirezo.Views
{
	public class Event16052701FoodShopConfirmAction : Brirezo.Core.Action<Event16052701FoodShopConfirmView>
	{
		//-------------------------------------------------------------
		// ActionArgs
		//-------------------------------------------------------------
		public class Args : Brirezo.Core.ActionArgs
		{
			public readonly JsonDictionary selectFoodShop;
			public Args (JsonDictionary selectFoodShop)
			{
				this.selectFoodShop = selectFoodShop;
			}
		}
		Args m_args;
		UserResource m_userResource;

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			Initialize();

			yield break;
		}

		void OnViewAdd()
		{
			SetListener();
		}

		void Initialize()
		{
			m_userResource = engine.user.resource;
			view.foodCount.text = "+"+(string)m_args.selectFoodShop["food"];
			// Magic equal to the cost counts as enough.
			if(m_userResource.magic >= (int)m_args.selectFoodShop["consume_magic"])
			{
				view.sufficiency.gameObject.SetActive(true);
				view.shortage.gameObject.SetActive(false);
				view.sufficiency.needMagicCount.text = m_args.selectFoodShop["consume_magic"].ToString();
			}
			else
			{
				view.sufficiency.gameObject.SetActive(false);
				view.shortage.gameObject.SetActive(true);
				view.shortage.needMagicCount.text = m_args.selectFoodShop["consume_magic"].ToString();
				view.shortage.haveMagicCount.text = m_userResource.magic.ToString();
			}
		}

		void SetListener()
		{
			view.sufficiency.button.onClick.AddListener(()=>{OnClickResourceBuyButton();});    
			view.shortage.button.onClick.AddListener(()=>{OnClickSpBuyButton();});
			view.header.closeButton.onClick.AddListener(()=>{RemoveSelf();});
		}

		void OnClickResourceBuyButton()
		{
			// Disabled before the RPC so a second tap cannot send another purchase; the popup
			// closes on the result, so it is never re-enabled.
			view.sufficiency.button.interactable = false;
			ResourceBuy();
		}

		void ResourceBuy()
		{
			JsonDictionary temp = m_args.selectFoodShop;
			engine.rpc.Call(Resource.Buy((int)temp["resource_goods_id"], (int)temp["consume_magic"]), OnRpcResourceBuy);
		}

		void OnRpcResourceBuy(JsonObject result)
		{
			// The result is not read; closing lets the opener reread the user's resources.
			RemoveSelf();
		}

		void OnClickSpBuyButton()
		{
			view.shortage.button.interactable = false;
			if(engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.AddPopupAction<AppleShopAction>(null, null, (r)=>{RemoveSelf();});
			}
			else
			{
				dispatcher.AddPopupAction<MagicShopAction>(null, null, (r)=>{RemoveSelf();});
			}
		}
	}
}
