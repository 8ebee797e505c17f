/*
 * Shows the confirm popup for one chosen food shop entry and either performs the purchase or sends
 * the player to buy magic. Initialize compares the player's magic with the entry's consume_magic.
 * It then shows either the sufficiency panel, whose button buys through an RPC, or the shortage
 * panel, whose button opens a magic shop. On every path the popup removes itself when the purchase
 * RPC answers or the opened shop closes.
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
	public class Event16122801FoodShopConfirmAction : global::Brirezo.Core.Action<Event16122801FoodShopConfirmView>
	{
		public class Args : global::Brirezo.Core.ActionArgs
		{
			public readonly Or.Serialization.JsonDictionary selectFoodShop;
			
			public Args( Or.Serialization.JsonDictionary selectFoodShop )
			{
				this.selectFoodShop = selectFoodShop;
			}
		}

		private Event16122801FoodShopConfirmAction.Args m_args;
		private global::Brirezo.Models.UserResource m_userResource;

		protected override System.Collections.IEnumerator OnViewLoad (global::Brirezo.Core.ViewLoadEvent eventData)
		{
			m_args = eventData.args as Event16122801FoodShopConfirmAction.Args;

			Initialize();

			yield break;
		}
		
		private void OnViewAdd()
		{
			SetListener();
		}

		private void Initialize()
		{
			m_userResource = engine.user.resource;

			// The food amount is cast directly to string and prefixed with a plus sign.
			view.foodCount.text = "+" + (string)m_args.selectFoodShop[ "food" ];

			// Equal amounts count as enough, so having exactly the needed magic shows the
			// sufficiency panel.
			if( m_userResource.magic >= (int)m_args.selectFoodShop["consume_magic"] )
			{
				view.sufficiency.gameObject.SetActive( true );
				view.shortage.gameObject.SetActive( false );
				view.sufficiency.needMagicCount.text = m_args.selectFoodShop["consume_magic"].ToString();
			}
			else
			{
				view.sufficiency.gameObject.SetActive( false );
				view.shortage.gameObject.SetActive( true );
				view.shortage.needMagicCount.text = m_args.selectFoodShop["consume_magic"].ToString();
				view.shortage.haveMagicCount.text = m_userResource.magic.ToString();
			}
		}
		
		private void SetListener()
		{
			view.sufficiency.button.onClick.AddListener( () => OnClickResourceBuyButton() );
			view.shortage.button.onClick.AddListener( () => OnClickSpBuyButton() );
			view.header.closeButton.onClick.AddListener( () => RemoveSelf() );
		}

		private void OnClickResourceBuyButton()
		{
			// Disabled before the RPC so a repeated press cannot send a second purchase.
			view.sufficiency.button.interactable = false;
			ResourceBuy();
		}

		private void ResourceBuy()
		{
			Or.Serialization.JsonDictionary jsonArray = m_args.selectFoodShop;
			// Sends the entry's resource_goods_id and consume_magic; OnRpcResourceBuy does not
			// read the response and only closes the popup.
			engine.rpc.Call( global::Brirezo.Commands.Resource.Buy( (int)jsonArray["resource_goods_id"], (int)jsonArray["consume_magic"] ), OnRpcResourceBuy );
		}

		private void OnRpcResourceBuy( Or.Serialization.JsonObject result )
		{
			RemoveSelf();
		}

		private void OnClickSpBuyButton()
		{
			view.shortage.button.interactable = false;

			// The App Store platform gets AppleShopAction and every other platform gets
			// MagicShopAction; either way this popup closes after that shop closes.
			if( engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE )
				dispatcher.AddPopupAction<AppleShopAction>( null, null, result => RemoveSelf() );
			else
				dispatcher.AddPopupAction<MagicShopAction>( null, null, result => RemoveSelf() );
		}
	}
}
