/*
 * Shop entry points: ShowPopup opens the shop popup that matches the configured store platform,
 * and Item carries one purchasable product, built either field by field or from a server JSON row.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using UniRx;
using Or.DI;
using Or.Serialization;
using JSON = Or.Serialization.Json;

namespace Brirezo.Services
{
	public sealed class MagicShopService : MonoBehaviour, IService
	{
		#region Definitions

		const string MESSAGE = "シャインストーン購入";

		#endregion


		#region Delegates

		public delegate void OnCompleteDelegate(string paymentId, int quantity);
		public delegate void OnCancelDelegate(string paymentId);
		public delegate void OnErrorDelegate();

		#endregion


		#region Types

		public class Item
		{
			#region Properties

			public readonly string id;
			public readonly int quantity;
			public readonly int price;
			public readonly string name;
			public readonly string description;
			public readonly string imageUrl;

			#endregion


			#region Constructor

			public Item(string id, int quantity, int price, string name, string description, string imageUrl)
			{
				this.id = id;
				this.quantity = quantity;
				this.price = price;
				this.name = name;
				this.description = description;
				this.imageUrl = imageUrl;
			}

			/// <summary>
			/// Reads sku_id, price, name, description and torvatra_image_url from the row, each by
			/// a direct cast; quantity is fixed at 1 whatever the row holds.
			/// </summary>
			public Item(JsonDictionary json)
			{
				id = (string)json["sku_id"];
				quantity = (int)1;
				price = (int)json["price"];
				name = (string)json["name"];
				description = (string)json["description"];
				imageUrl = (string)json["torvatra_image_url"];
			}

			#endregion
		}

		#endregion


		#region Public methods

		public void StartPayment(Item item, OnCompleteDelegate onComplete, OnCancelDelegate onCancel, OnErrorDelegate onError)
		{
		}

		public void ShowPopup(Brirezo.Core.OnRemovedActionDelegate callback = null)
		{
			Engine e = Container.Get<Engine>();

			
			// TORVATRA, APPSTORE and GOOGLEPLAY each map to their own popup action, with callback
			// passed on as its removal handler; any other platform opens nothing and the callback
			// is not passed anywhere.
			switch(e.config.general.SERVICE_PLATFORM)
			{
				case Brirezo.Types.ServicePlatform.TORVATRA:
					e.dispatcher.AddPopupAction<MagicShopAction>(onRemovedAction: callback);
					break;
				
				case Brirezo.Types.ServicePlatform.APPSTORE:
					e.dispatcher.AddPopupAction<AppleShopAction>(onRemovedAction: callback);
					break;

				case Brirezo.Types.ServicePlatform.GOOGLEPLAY:
					e.dispatcher.AddPopupAction<MagicShopAction_Google>(onRemovedAction: callback);
					break;
			}
		}


		public void GetGooglePlayItems()
		{
		}


        public void OnGetGooglePlayItemsCallBack(string itemsMessage)
		{
		}
		
		public void BuyGooglePlayItem(string productId)
		{
		}
		
		public void OnErrorCallBack(string errorMessage)
		{
		}
		
		public void OnBuyCompleteCallBack(string completeMessage)
		{
		}

		#endregion
	}
}
