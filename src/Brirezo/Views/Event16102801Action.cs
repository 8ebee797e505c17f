/*
 * Drives the hot-spring event top screen. On load it caches the how-to images once, fetches event
 * state, logs entry, and loads image, LWF and sound bundles. It then shows the title, magic count,
 * tickets, first-bath animation and shop badge, and wires up the buttons. setEventStatus reads the
 * server flags into fields that the display steps use afterwards, and Get repeats the
 * fetch-and-display part after popups close. Most buttons pass through BTResetInit, which lets one
 * click through per 0.3 s window. The curtain buttons play a click clip on the chosen curtain,
 * then either move to the men's bath screen or open the women's bath popup, whose result starts
 * the first-bath effect or refetches state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views;
using Or;
using Or.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Views.Event16102801;

namespace Brirezo.Views
{
	public class Event16102801Action : Brirezo.Core.Action<Event16102801View>
	{
		/// <summary>
		/// Values passed to ChangeMC to pick the curtain's clip.
		/// </summary>
		private enum NorenStatus
		{
			NOREN_NORMAL = 0,
			NOREN_CLICK
		};
		
		private LWFPX clickLWF;
		/// <summary>
		/// Event id used to build image paths and passed to the how-to popup.
		/// </summary>
		private int m_event_id = 16102801;
		private int m_eventResourceCount;
		private bool isShopNew;
		private bool m_is_first_access;
		private bool m_is_add_shop_item;
		private bool m_is_first_bath;
		private JsonDictionary m_ticket_item_data;
		/// <summary>
		/// Ticket quantity from ticket_item_data, copied into m_eventResourceCount for display.
		/// </summary>
		private int m_ticketCount;
		
		/// <summary>
		/// Set by BTResetInit while the 0.3 s click lock is held.
		/// </summary>
		bool isClickBT = false;
		bool isResume = false;
		
		//////////////////////////////////////////////////////////
		//アクションの開始
		//////////////////////////////////////////////////////////
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			//////////////////////////////////////////////////////////
			//アセットキャッシュ処理
			//////////////////////////////////////////////////////////
			if(Or.DI.Container.Get<SpriteCacheService>().getIsEventImageCache() == false)
			{
				// When the flag is false the cache is cleared, the images are loaded, and
				// setEventImageCache sets the flag, so later visits skip this block.
				Or.DI.Container.Get<SpriteCacheService>().EventImageCacheClear();
				yield return StartCoroutine(loadAssetImages());
				setEventImageCache();
			}

			//////////////////////////////////////////////////////////
			//エベント情報取得
			//////////////////////////////////////////////////////////
			
			var response = engine.rpc.ObtainResponse();
			// The same response is read for the status here and checked again at the end for a
			// "cards" result.
			yield return engine.rpc.CallWait( Brirezo.Commands.Event16102801.Get(), response );
			JsonDictionary event_16102801 = (JsonDictionary)response.result;

			// The entry log call passes no response object, so nothing is read back from it.
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16102801.SaveEnterLog(), null);

			//////////////////////////////////////////////////////////
			//アセットロード処理
			//////////////////////////////////////////////////////////
			yield return StartCoroutine(loadAssetImages());
			// The LWF bundle must be loaded before LwfInit runs, and the sounds before the BGM
			// plays.
			yield return StartCoroutine(loadAsset());
			yield return StartCoroutine(loadSounds());
			
			
			//////////////////////////////////////////////////////////
			//エベントメインイメージ表示
			//////////////////////////////////////////////////////////
			string image1_path = ImageHelper.GetEventImagePath(m_event_id, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.GetComponent<Brirezo.Helpers.ImageLazyLoader>().Load(image1_path);
			
			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);

			//////////////////////////////////////////////////////////
			//情報取得
			//////////////////////////////////////////////////////////
			yield return StartCoroutine(setEventStatus(event_16102801));

			// Runs only after setEventStatus has finished, because it reads m_is_first_bath,
			// m_ticketCount and m_is_add_shop_item, which that step sets.
			LwfInit();
			FirstBathCheck(m_is_first_bath);
			m_eventResourceCount = m_ticketCount;
			setEventResource();
			
			//ボタンNew表示
			isShopNew = m_is_add_shop_item;
			setShopNew();
			
			//Button
			SetListener();
			
			//BGM
			engine.sound.Bgm.Play("scenario2");

			// A first visit shows the how-to popup instead of the bath result. The result popup
			// appears only when the response holds "cards".
			if(m_is_first_access == true) {
				HowToInit(m_is_first_access);
			} else if(response.result.dictionary.ContainsKey("cards")) {
				dispatcher.AddPopupAction<Event16102801WomenBathInResultAction>(
					new Event16102801WomenBathInResultAction.Args(response.result.dictionary)
					);
			}
		}

		/// <summary>
		/// Refresh path: fetches and redisplays state without reloading assets, starting the LWFs
		/// again or adding listeners.
		/// </summary>
		IEnumerator Get() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait( Brirezo.Commands.Event16102801.Get(), response );
			JsonDictionary event_16102801 = (JsonDictionary)response.result;
			yield return StartCoroutine(setEventStatus(event_16102801));
			
			FirstBathCheck(m_is_first_bath);
			m_eventResourceCount = m_ticketCount;
			setEventResource();
			
			isShopNew = m_is_add_shop_item;
			setShopNew();
			if(response.result.dictionary.ContainsKey("cards")) {
				dispatcher.AddPopupAction<Event16102801WomenBathInResultAction>(
					new Event16102801WomenBathInResultAction.Args(response.result.dictionary)
					);
			}
		}

		IEnumerator setEventStatus(JsonDictionary _event)
		{
			JsonDictionary talks = null;
			// Only keys present in the response are read. A missing key leaves the field's earlier
			// value, so a refresh without is_first_bath keeps the old flag.
			foreach(KeyValuePair<string, JsonObject> keyval in _event){
				if(keyval.Key == "is_first_access")
					m_is_first_access = (bool)_event["is_first_access"];
				
				if(keyval.Key == "is_add_shop_item")
					m_is_add_shop_item = (bool)_event["is_add_shop_item"];
				
				if(keyval.Key == "message_data"){
					talks = (JsonDictionary) _event["message_data"];
					// The character's full image is loaded before the talk popup opens, and this
					// requires card_data.card_id.
					yield return StartCoroutine(loadAssetChara((int)talks["card_data"]["card_id"]));
				}
				
				if(keyval.Key == "is_first_bath")
					m_is_first_bath = (bool)_event["is_first_bath"];
				
				if(keyval.Key == "ticket_item_data")
				{
					m_ticket_item_data = (JsonDictionary) _event["ticket_item_data"];
					// A null entry or a missing quantity leaves m_ticketCount unchanged.
					if(m_ticket_item_data != null && m_ticket_item_data.ContainsKey("quantity")) {
						m_ticketCount = (int)m_ticket_item_data["quantity"];
					}
				}
			}

			// The talk popup is queued after all keys are read, then the magic count is redrawn.
			if(talks != null) {
				dispatcher.AddPopupAction<Event16102801TalkPopupAction>(
					new Event16102801TalkPopupAction.Args(talks)
					);
			}

			OnMagicShopResultView();
		}

		//////////////////////////////////////////////////////////
		//エベント関連データロード処理
		//////////////////////////////////////////////////////////
		IEnumerator loadAsset()
		{
			// ParallelRequest pattern: load the index, queue the bundle, send, then poll isDone
			// once a frame.
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasEvent/16102801/");
			
			req.Request();
			while(!req.isDone)
				yield return null;
		}

		IEnumerator loadAssetImages() {
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("EventImages/16102801");
			
			req.Request();
			while(!req.isDone)
				yield return null;
		}
		
		IEnumerator loadSounds()
		{
			SoundService sound = Or.DI.Container.Get<SoundService>();
			// Each track is loaded first, then added; onsen is loaded as event BGM.
			yield return StartCoroutine( sound.loadBGM("scenario2") );	
			yield return StartCoroutine( sound.loadEventBGM("onsen") );	

			yield return StartCoroutine( sound.AddBGM("scenario2") );
			yield return StartCoroutine( sound.AddBGM("onsen") );
		}
		
		private void setShopNew()
		{
			view.shopNew.SetActive(isShopNew);
		}

		private void setEventResource()
		{
			view.EventResourceCount_text.text = m_eventResourceCount.ToString();
		}
		
		//////////////////////////////////////////////////////////
		//LWF設定
		//////////////////////////////////////////////////////////
		private void LwfInit()
		{
			view.LWF_MenNoren.Init();
			view.LWF_WomenNoren.Init();
			view.LWF_FirstBath.Init();
		}
		
		//////////////////////////////////////////////////////////
		//ボタン設定
		//////////////////////////////////////////////////////////
		private void SetListener()
		{
			view.HowToButton.onClick.AddListener(OnClickHowToButton);
			view.MenButton.onClick.AddListener(OnClickMenButton);
			view.WomenButton.onClick.AddListener(OnClickWomenButton);
			view.ShopButton.onClick.AddListener(OnClickShopButton);
			view.QuestButton.onClick.AddListener(OnClickQuestButton);
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
			// The magic button is subscribed through UniRx and skips the click lock.
			view.magicButton.OnClickAsObservable().Subscribe(_ => OnClickMagicButton());
		}
		
		
		private void FirstBathCheck(bool _isFirst)
		{
			// When it is the first bath the intro LWF plays; otherwise its object is hidden.
			if(_isFirst)
			{
				//FirstLWF起動
				view.LWF_FirstBath.Play("");
			}
			else
			{
				//ほな、行ってきまーす画像OFF
				view.LWF_FirstBath.gameObject.SetActive(false);
			}
		}
		
		
		//////////////////////////////////////////////////////////////////////
		//のれんアクション
		//////////////////////////////////////////////////////////////////////
		private void NorenActionInit(bool _isMen)
		{
			StartCoroutine(NorenAction(_isMen));
		}
		
		IEnumerator NorenAction(bool _isMen)
		{
			// Switches the clicked curtain to its click clip and waits until frame 2 before
			// changing screens.
			clickLWF.ChangeMC(((int)NorenStatus.NOREN_CLICK));
			
			bool isAnimWait = true;
			int waitFrame = 2;
			while(isAnimWait)
			{
				if(clickLWF.getCurrentFrame() >= waitFrame)
				{
					isAnimWait = false;
				}
				
				yield return null;
			}
			
			NorenActionFinalize(_isMen);
		}
		
		void NorenActionFinalize(bool _isMen)
		{
			if(_isMen)
			{
				dispatcher.MoveAction<Event16102801MenBathTopAction>();
			}
			else
			{
				// When the women's bath popup closes, a result starts the first-bath effect with
				// its flag and card id; a null result refetches state through Get.
				dispatcher.AddPopupAction<Event16102801WomenBathTopAction>(null, null,
				                                                           (r) => {
					
					if(r != null) {
						var result = r as Event16102801WomenBathTopAction.Result;
						FirstBathEffectInit(result.isFirst, result.cardId);
					} else {
						StartCoroutine(Get());
					}
				});
			}
		}

		private void HowToInit(bool _isFirst = false)
		{
			// Opens the how-to for this event with the first-visit flag; its close callback does
			// nothing.
			var args = new HowToPopupAction.Args(_isFirst, m_event_id);
			dispatcher.AddPopupAction<HowToPopupAction>(args, null, r => {
			});
		}
		
		//////////////////////////////////////////////////////////
		//HOWTOボタン
		//////////////////////////////////////////////////////////
		private void OnClickHowToButton()
		{
			if(BTResetInit())
			{
				HowToInit(false);
			}
		}
		
		//////////////////////////////////////////////////////////
		//男湯ボタン
		//////////////////////////////////////////////////////////
		private void OnClickMenButton()
		{
			if(BTResetInit())
			{
				clickLWF = view.LWF_MenNoren;
				NorenActionInit(true);
			}
		}
		
		//////////////////////////////////////////////////////////
		//女湯ボタン
		//////////////////////////////////////////////////////////
		private void OnClickWomenButton()
		{
			if(BTResetInit())
			{
				clickLWF = view.LWF_WomenNoren;
				NorenActionInit(false);
			}
		}

		//////////////////////////////////////////////////////////
		//湯ッキングマジック Cashの購入ボタン
		//////////////////////////////////////////////////////////
		private void OnClickShopButton()
		{
			if(BTResetInit())
			{
				ShopInit();
				// Clears the New badge locally as soon as the shop opens.
				isShopNew = false;
				setShopNew();
			}
		}
		  
		//////////////////////////////////////////////////////////
		//HOMEボタン
		//////////////////////////////////////////////////////////
		private void OnClickHomeButton()
		{
			if(BTResetInit())
			{
				dispatcher.MoveAction<MypageAction>();
			}
		}

		//////////////////////////////////////////////////////////
		//CLASSIC QUESTボタン
		//////////////////////////////////////////////////////////
		public void OnClickQuestButton()
		{
			if(BTResetInit())
			{
				// Sets the quest mode and tab before moving, so the quest screen opens on the
				// special tab.
				engine.userSettings.lastQuestMode = "quest";
				engine.userSettings.currentQuestTab = "special";
				dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
			}
		}

		//////////////////////////////////////////////////////////
		//魔法stone購入ボタン
		//////////////////////////////////////////////////////////
		private void OnClickMagicButton()
		{
			// App Store builds open AppleShopAction; all other platforms open MagicShopAction.
			if(Or.DI.Container.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE) {
				Or.DI.Container.Get<Engine>().dispatcher.AddPopupAction<AppleShopAction>();
			} else {
				Or.DI.Container.Get<Engine>().dispatcher.AddPopupAction<MagicShopAction>();
			}
		}
		
		//////////////////////////////////////////////////////////
		//魔法stone購入処理
		//////////////////////////////////////////////////////////
		public void OnMagicShopResultView()
		{
			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);
		}
		
		//////////////////////////////////////////////////////////////////
		//ボタン連打防止処理 S
		//////////////////////////////////////////////////////////////////
		
		private bool BTResetInit()
		{
			// The first click in a window takes the lock and starts BTReset by name, which lets
			// the name-based StopCoroutine calls find it; clicks during the window return false.
			if(isClickBT == false)
			{
				isClickBT = true;
				
				StopCoroutine("BTReset");
				StartCoroutine("BTReset");
				return true;
			}
			else
			{
				return false;
			}
		}
		
		IEnumerator BTReset()
		{
			float timer = 0.0f;
			bool isTimer = true;
			
			while(isTimer)
			{
				// Frame time adds up to 0.3 s, and then the lock is released.
				timer += Time.deltaTime;
				
				if(timer >= 0.3f)
				{
					timer = 0.0f;
					isTimer = false;
				}
				
				yield return null;
			}
			
			BTResetFinalize();
		}
		
		void BTResetFinalize()
		{
			StopCoroutine("BTReset");
			isClickBT = false;
		}
		
		//////////////////////////////////////////////////////////////////
		//ボタン連打防止処理 E
		//////////////////////////////////////////////////////////////////
		
		//////////////////////////////////////////////////////////////////
		//アプリケーションの停止、復帰検出
		//////////////////////////////////////////////////////////////////
		private void OnApplicationPause(bool pauseStatus)
		{
			// Pausing clears isResume. On return, Resume sets it again, at most once per pause.
			if(pauseStatus)
			{
				isResume = false;
			}
			else
			{
				if(isResume == false)
				{
					StopCoroutine(Resume());
					StartCoroutine(Resume());
				}
			}
		}
		
		IEnumerator Resume()
		{
			//復帰
			isResume = true;

			yield break;
		}

		////////////////////////////////////////////////////////
		//湯ッキングマジック Cash購入
		////////////////////////////////////////////////////////
		void ShopInit()
		{
			// If the popup reports a purchase, the returned quantity is stored as the ticket
			// count.
			dispatcher.AddPopupAction<Event16102801ShopPopupAction>(null, null, (r) => {
				var result = r as Event16102801ShopPopupAction.Result;
				if(result != null) {
					if(result.isBought == true) {
						m_eventResourceCount = result.quantity;
					}
				}
			});
		}

		//////////////////////////////////////////////////////////
		//一番風呂結果演出
		//////////////////////////////////////////////////////////
		void FirstBathEffectInit(bool _isFirstBath = false, int card_id = 0)
		{
			// Opens the effect popup with the LWF name, the popup and first-bath clip names, true,
			// 0.8, the first-bath flag and the card id; closing it refetches state through Get.
			string planlink = "sp_onsen_popup_MC1";
			string first_link;
			
			first_link = "sp_onsen_ichiban_MC1";

			if(planlink != string.Empty)
			{
				dispatcher.AddPopupAction<Event16102801_EF1_PopupAction>(
					new Event16102801_EF1_PopupAction.Args("sp_201610_onsen_popup", planlink, first_link, true, 0.8f, _isFirstBath, card_id), 
					null, (r) => {
						StartCoroutine(Get());
					});
			}
		}

		IEnumerator loadAssetChara(int cardID)
		{
			ParallelRequest req = new ParallelRequest();
			
			req.LoadIndex();
			// The callback is empty; the load only brings the character image into the bundle
			// cache.
			req.LoadBundleAssetAsync<Sprite>(ImageHelper.GetCharaFullPath(cardID),  (path, s) => {});
			req.Request();
			
			while(!req.isDone)
				yield return null;
		}

		void setEventImageCache() {
			// Caches both the Android and iOS how-to images under their paths and sets the flag,
			// so OnViewLoad skips the cache step on the next visit.
			string howTo_path_android = ImageHelper.GetEventImagePath(m_event_id, "howto_and", ImageHelper.EventImageTypes.JPG);
			string howTo_path_iOS = ImageHelper.GetEventImagePath(m_event_id, "howto_ios", ImageHelper.EventImageTypes.JPG);

			AssetLoadService asset = Or.DI.Container.Get<AssetLoadService>();
			Sprite image_sprite_android = asset.LoadBundleAsset<Sprite>(howTo_path_android);
			Sprite image_sprite_iOS = asset.LoadBundleAsset<Sprite>(howTo_path_iOS);
			
			Or.DI.Container.Get<SpriteCacheService>().EventImageCache(howTo_path_android, image_sprite_android);
			Or.DI.Container.Get<SpriteCacheService>().setIsEventImageCache(true);
			
			Or.DI.Container.Get<SpriteCacheService>().EventImageCache(howTo_path_iOS, image_sprite_iOS);
			Or.DI.Container.Get<SpriteCacheService>().setIsEventImageCache(true);
		}
	}
}
