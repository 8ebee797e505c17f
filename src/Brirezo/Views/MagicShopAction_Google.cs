/*
 * Google Play version of the shop screen: it loads products from MagicShop.ListGooglePlay, makes
 * campaign entries for bargain items and AppleShopItem entries for the rest, and adds a button
 * that opens a fixed web page. Ordering opens the loading overlay, stores the item and hands it to
 * PurchaseService. Completion, cancel and error each close that overlay and clear _orderedItem.
 * Completion also opens MagicShopResultAction_Google, and error reports a payment failure.
 * OnComplete makes no server call of its own.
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
	public class MagicShopAction_Google : Brirezo.Core.Action<MagicShopView_Google>
	{
		/// <summary>
		/// Set in OnOrder and read by OnComplete to build the result popup's Args.
		/// </summary>
		private JsonDictionary _orderedItem;
		private List<GameObject> _shopItems = new List<GameObject>();
		/// <summary>
		/// Handed to the operating system when the specific button is pressed.
		/// </summary>
		private const string GooglePlayTokushoUri = "https://support.example/tokusho_googleplay.html";

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// App Store builds are sent to AppleShopAction and skip all of the setup below.
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.MoveAction<AppleShopAction>();
				yield break;
			}

			//----バナー画像処理
			yield return StartCoroutine(loadAssetImages());

			//商品一覧の要求と表示　instance化と親子付けなど
			yield return StartCoroutine(LoadMagicShopList());

			// The specific, close and detail buttons are wired only after the banner and the list
			// have loaded.
			view.specificButton.onClick.AddListener(OnClickSpecific);

			view.closeButton.onClick.AddListener(RemoveSelf);
			view.detailButton.onClick.AddListener(OnClickDetail);
		}

		IEnumerator LoadMagicShopList()
		{
			// ーーーーサーバ にその瞬間の有効な商品一覧を問い合わせ取得する					ーーーー
			//これができると先に進んで販売リストモーダルを開く
			var response = engine.rpc.ObtainResponse();
			// The Google Play list call takes the place of MagicShop.List, and its result must be
			// a collection of dictionaries.
			yield return engine.rpc.CallWait(MagicShop.ListGooglePlay(), response);
			var items = (JsonCollection)response.result;
			yield return StartCoroutine(MakeMagicShopItems(items));
		}

		private IEnumerator MakeMagicShopItems(JsonCollection items)
		{
			//もしも、子が存在する場合は全部削除
			if (view.items.transform.childCount != 0)
			{
				// Destroy is deferred to the end of the frame, so childCount does not shrink
				// during the loop.
				for (int i = 0; i < view.items.transform.childCount; i++)
				{
					GameObject.Destroy(view.items.transform.GetChild(i).gameObject);
				}
			}

			//サーバから拾ってきたアイテム一覧をルーチャーしながらPrefab化してく
			foreach (JsonDictionary item in items)
			{
				GameObject g = null;
				// A missing bargain key counts as a regular item, so only entries whose bargain is
				// true use the campaign prefab. Regular entries are driven by the AppleShopItem
				// component on the ShopItem prefab.
				if (item.ContainsKey("bargain") && (bool)item["bargain"])
				{
					g = MonoBehaviour.Instantiate(view.campaignShopItem);
					g.GetComponent<MagicShopCampaignItem>().SetItem(item);
					g.GetComponent<MagicShopCampaignItem>().OrderEvent += OnOrder;
				}
				else
				{
					g = MonoBehaviour.Instantiate(view.ShopItem);
					g.GetComponent<AppleShopItem>().SetItem(item);
					g.GetComponent<AppleShopItem>().OrderEvent += OnOrder;
				}
				g.transform.SetParent(view.items.transform, false);

				_shopItems.Add(g);
			}
			yield break;

		}


		/// <summary>
		/// Reloads the list between OpenLoading and CloseLoading.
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

		private void OnClickSpecific()
		{
			// Hands GooglePlayTokushoUri to the operating system through Application.OpenURL.
			Application.OpenURL(GooglePlayTokushoUri);
		}


		/// <summary>
		/// Accepts a handler shape that carries an index and forwards to the one-argument overload,
		/// dropping the index.
		/// </summary>
		void OnOrder(JsonDictionary item, int index){
			OnOrder(item);
		}




		//-----------------------------------------------------------------------------------------------
		//GooglePlay購入ステップ1 ここがコイン購入の入り口  ここでIapをstartPaymentする
		//-----------------------------------------------------------------------------------------------
		void OnOrder(JsonDictionary item)
		{
			// This overlay is closed only in OnComplete, OnCancel and OnError, so it stays open
			// until PurchaseService calls one of them.
			Container.Get<ModalService>().OpenLoading();
			_orderedItem = item;

			//レシート取得を開始
			Container.Get<PurchaseService>().StartPayment(
				item,
				OnComplete,
				OnCancel,
				OnError
			);
		}

		/// <summary>
		/// Success is taken from the callback itself. The popup shows the stored _orderedItem, and
		/// the callback passed along with it calls RemoveSelf on this screen.
		/// </summary>
		void OnComplete(JsonObject result)
		{

			Container.Get<ModalService>().CloseLoading();

			dispatcher.AddPopupAction<MagicShopResultAction_Google>(
				new MagicShopResultAction_Google.Args(_orderedItem),
				(Brirezo.Core.Action a) =>
				{
					RemoveSelf();
				}
			);

			// Reset after the Args took the dictionary reference, so the popup still has its item.
			_orderedItem = null;
		}

		void OnCancel()
		{
			Container.Get<ModalService>().CloseLoading();
			_orderedItem = null;
		}

		/// <summary>
		/// Closes the overlay first, then reports the failure through engine.error.PaymentFailed.
		/// </summary>
		void OnError()
		{
			Container.Get<ModalService>().CloseLoading();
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
			// A banner needs a non-zero image_id from the campaign data. Otherwise no bundle is
			// requested.
			if (dispatcher.isMagicShopCampaign())
			{
				JsonDictionary Campain = dispatcher.getMagicShopCampaignCampainData();

				if (Campain != null && Campain.ContainsKey("image_id"))
				{
					image_id = (int)Campain["image_id"];
				}
			}

			if (image_id != 0)
			{
				ParallelRequest req = new ParallelRequest();
				req.LoadIndex();
				req.LoadBundleAsync("MagicShopBanner/" + image_id.ToString());
				req.Request();

				// Polls once per frame until the bundle request finishes, so the sprite lookup
				// below runs after the load.
				while (!req.isDone)
				{
					yield return null;
				}

				var banner_path = ImageHelper.GetMagicShopBannerPath(image_id);

				var banner_Imageloader = Container.Get<AssetLoadService>();
				var banner_spr = banner_Imageloader.LoadBundleAsset<Sprite>(banner_path);

				//ここで上記で取ってきたimage_idを使って、その画像を取っくる。
				view.CampaignBannerImage.sprite = banner_spr;

				// The banner becomes visible only when the bundle gave a sprite.
				if (view.CampaignBannerImage.sprite != null)
				{
					view.CampaignBannerImage.gameObject.SetActive(true);
				}
			}

			yield break;
		}
	}
}
