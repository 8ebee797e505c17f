/*
 * Builds the shop screen: on view load it sends App Store builds to AppleShopAction, may show a
 * campaign banner, fetches the current product list over RPC, makes one entry per product and then
 * wires the close and detail buttons. A tapped entry is kept in _orderedItem and handed to
 * MagicShopService for payment. A completed payment is sent to the server through
 * MagicShop.Finish, and a dictionary reply opens the result popup with a callback that calls
 * RemoveSelf. The cancel and error paths clear _orderedItem, and the error path also reports a
 * payment failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;


using Or.DI;
using Or.Serialization;

using UniRx;

using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Views;
using Brirezo.View.MagicShop;


namespace Brirezo.Views
{
	public class MagicShopAction : Brirezo.Core.Action<MagicShopView>
	{
		/// <summary>
		/// Holds the entry being bought from OnOrder until the last callback. OnFinish reads it for
		/// the result popup, and OnFinish, OnCancel and OnError each reset it to null.
		/// </summary>
		private JsonDictionary _orderedItem;
		private List<GameObject> _shopItems = new List<GameObject>();

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// App Store builds leave at once, and yield break ends the coroutine, so no banner,
			// list or buttons are set up.
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.MoveAction<AppleShopAction>();
				yield break;
			}

			//----バナー画像処理
			yield return StartCoroutine(loadAssetImages());

			//商品一覧の要求と表示　instance化と親子付けなど
			yield return StartCoroutine(LoadMagicShopList());

			// The buttons get listeners only after both loads finish, so a click during loading
			// does not reach this action.
			view.closeButton.onClick.AddListener(RemoveSelf);
			view.detailButton.onClick.AddListener(OnClickDetail);
		}

		IEnumerator LoadMagicShopList()
		{
			// ーーーーその瞬間の有効な商品一覧を取得する					ーーーー
			var response = engine.rpc.ObtainResponse();
			// CallWait fills the shared response object. Its result is cast to a collection whose
			// elements must each be a JsonDictionary for the foreach below.
			yield return engine.rpc.CallWait(MagicShop.List(), response);
			var items = (JsonCollection)response.result;
			yield return StartCoroutine(MakeMagicShopItems(items));
		}

		//アイテム一覧を生成
		private IEnumerator MakeMagicShopItems(JsonCollection items)
		{
			//もしも、子が存在する場合は全部削除
			if (view.items.transform.childCount != 0)
			{

				// GameObject.Destroy is deferred to the end of the frame, so childCount stays the
				// same during the loop and every old child is visited. Old entries stay in place
				// next to the new ones until then.
				for (int i = 0; i < view.items.transform.childCount; i++)
				{
					GameObject.Destroy(view.items.transform.GetChild(i).gameObject);
				}
			}

			//サーバから拾ってきたアイテム一覧をルーチャーしながらPrefab化してく
			foreach (JsonDictionary item in items)
			{
				GameObject g = null;

				// The bargain flag picks both the prefab and the component: true uses the campaign
				// prefab with MagicShopCampaignItem, and false uses the regular prefab with
				// MagicShopItem. The key must exist and hold a bool, unlike the Google variant,
				// which checks ContainsKey first.
				if ((bool)item["bargain"])
				{
					g = MonoBehaviour.Instantiate(view.campaignShopItem);
				}
				else
				{
					g = MonoBehaviour.Instantiate(view.ShopItem);
				}
				
				if ((bool)item["bargain"])
				{
					g.GetComponent<MagicShopCampaignItem>().SetItem(item);
					g.GetComponent<MagicShopCampaignItem>().OrderEvent += OnOrder;
				}
				else
				{
					g.GetComponent<MagicShopItem>().SetItem(item);
					g.GetComponent<MagicShopItem>().OrderEvent += OnOrder;
				}
				// Passing false for worldPositionStays keeps the prefab's local layout when the
				// entry joins the horizontal layout group.
				g.transform.SetParent(view.items.transform, false);

				_shopItems.Add(g);
			}
			yield break;

		}


		/// <summary>
		/// Reloads the list behind the loading overlay, which is closed only after the list
		/// coroutine ends.
		/// </summary>
		IEnumerator UpdateMagicShopList()
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(LoadMagicShopList());
			Container.Get<ModalService>().CloseLoading();
		}

		void OnClickDetail()
		{
			dispatcher.AddPopupAction<MagicShopAboutAction>(
			);
		}

		void OnOrder(JsonDictionary item)
		{
			_orderedItem = item;


			// The three callbacks finish the purchase: OnComplete confirms it with the server, and
			// OnCancel and OnError clear the pending item.
			Container.Get<MagicShopService>().StartPayment(new MagicShopService.Item(item), OnComplete, OnCancel, OnError);
			
		}

		void OnComplete(string paymentId, int quantity)
		{

			// The payment id from the store goes to the server, and OnFinish receives the reply.
			engine.rpc.Call(MagicShop.Finish(paymentId), OnFinish);
		}

		void OnFinish(JsonObject result)
		{
			

			// Only a dictionary reply counts as success. A reply of any other shape goes down the
			// error path, which resets the state and reports the failure.
			if (result.IsDictionary)
			{
				dispatcher.AddPopupAction<MagicShopResultAction>(
					new MagicShopResultAction.Args(_orderedItem),
					(Brirezo.Core.Action a) =>
					{
						RemoveSelf();
					}
				);
			}
			else
			{
				OnError();
			}
			// Cleared after the popup is requested. The Args already hold their own reference to
			// the dictionary, so the popup keeps its item.
			_orderedItem = null;
		}

		void OnCancel(string paymentId)
		{
			_orderedItem = null;
		}
		
		void OnError()
		{
			_orderedItem = null;
			engine.error.PaymentFailed();
			
		}

		void OnViewAdd()
		{

		}

		void OnViewRemove()
		{

		}


		private IEnumerator loadAssetImages()
		{
			int image_id = 0;
			// image_id stays 0 when there is no campaign, no campaign data or no image_id key, and
			// a 0 skips the banner completely.
			if (dispatcher.isMagicShopCampaign()) {
				JsonDictionary Campain = dispatcher.getMagicShopCampaignCampainData();

				if (Campain != null && Campain.ContainsKey("image_id"))
				{
					image_id = (int)Campain["image_id"];
				}
			}

			if (image_id != 0)
			{
				// Asks for the asset index and the banner bundle, then yields one frame at a time
				// until the request reports isDone, before the sprite is read from the bundle.
				ParallelRequest req = new ParallelRequest();
				req.LoadIndex();
				req.LoadBundleAsync("MagicShopBanner/" + image_id.ToString());
				req.Request();

				while (!req.isDone)
				{
					yield return null;
				}

				var banner_path = ImageHelper.GetMagicShopBannerPath(image_id);

				var banner_Imageloader = Container.Get<AssetLoadService>();
				var banner_spr = banner_Imageloader.LoadBundleAsset<Sprite>(banner_path);

				//ここで上記で取ってきたimage_idを使って、その画像を取っくる。
				view.CampaignBannerImage.sprite = banner_spr;

				// The banner object is turned on only when a sprite was found. Otherwise it keeps
				// the state the view prefab gives it.
				if (view.CampaignBannerImage.sprite != null)
				{
					view.CampaignBannerImage.gameObject.SetActive(true);
				}
			}

			yield break;
		}



	}
}
