/*
 * Runs the gacha top screen. OnViewLoad reads the paid or free type from Args and sets up the post
 * button. Outside the tutorial it also loads BGM, requests the special looks data and loads its
 * banner, and then it loads the fairy voices. OnViewAdd plays a voice and starts the fairy
 * animation, whose checkpoint event enables the buttons. Adopting checks card capacity and then
 * either draws the free gacha directly or opens a magic stone popup whose AcceptEvent triggers a
 * paid draw; both draws lead to GachaSelectAction. m_isSpecial, set only when the looks data is
 * complete, moves the fairy and changes the messages.
 */
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using System;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using DG.Tweening;
using Brirezo.Helpers;
using Brirezo.Views.Mypage;
using Or.DI;
using DI = Or.DI;

namespace Brirezo.Views {
	public class GachaTopAction : Brirezo.Core.Action<GachaTopView> {
		
		// Member
		Args m_args;
		/// <summary>
		/// Set only by setLooks when the server returns all three looks keys. It stays false during
		/// the tutorial because the looks request is skipped.
		/// </summary>
		bool m_isSpecial;
		LooksArgs m_LooksArgs;
		bool m_isPostOn;


		// 引数の定義
		public class Args : ActionArgs {
			// ガチャ情報
			public readonly GachaTopAction.GachaTopTypeParams gacha_type;

			// コンストラクタ
			public Args (GachaTopAction.GachaTopTypeParams _gacha_type) {
				gacha_type = _gacha_type;
			}
		}

		// ガチャ情報の定義
		public enum GachaTopTypeParams {
			GACHA = 0,
			FREE_GACHA = 1, // 無料ガチャ
		}

		// 特殊ガチャ情報の定義
		public class LooksArgs {
			// 画像の情報
			public string image_id = string.Empty;
			// ガチャTOPメッセージ
			public string message = string.Empty;
			// ガチャ可 & ガチャ終了ボタンを押した後のメッセージ
			public string drawn_message = string.Empty;
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			m_args = eventData.args as Args;
				
			postInitialize();
			
			SoundService sound = DI.Container.Get<SoundService>();
			TutorialService tutorial = DI.Container.Get<TutorialService>();
			// During the tutorial both the BGM setup and the looks request are skipped, so no
			// special banner is loaded.
			if (tutorial.already == false){
				// サウンドの初期化
				yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.GACHA));

				// 特殊ガチャ判定
				Brirezo.Services.RpcService.Response response = engine.rpc.ObtainResponse();
				engine.rpc.setReleaseWaitList("Gacha.get_looks");
				yield return engine.rpc.CallWait(Commands.Gacha.GetLooks(), response);
				// A null response or result leaves m_LooksArgs null, so the banner load below is
				// skipped.
				if ((response != null) && (response.result != null)) {
					setLooks((JsonDictionary)response.result);
					if (m_LooksArgs != null) {
						yield return StartCoroutine(loadAssetImages(m_LooksArgs.image_id));
					}
				}
				
			}
			
			// ガチャの音声
			if (isFreeGacha()){
				// Free gacha preloads the greeting v001 and also v008, which
				// PlayVoiceAndMoveAction plays on decline. Paid gacha needs only v010.
				yield return sound.Voice.LoadFairyVoiceWait(new string[] { "v001", "v008" }, null);
			}
			else{
				yield return sound.Voice.LoadFairyVoiceWait(new string[] { "v010" }, null);
			}
			
			// 初回のポップアップのみ
			view.gachaLayouts.messageAllDesable();
			
			yield break;
		}

		// 特殊ガチャ情報のセット
		void setLooks (JsonDictionary _Looks = null) {
			// All three keys must be present. If any is missing, nothing is set and the screen
			// keeps its normal layout and messages.
			if ( (_Looks != null) &&
				_Looks.ContainsKey("image_id") &&
				_Looks.ContainsKey("message") &&
				_Looks.ContainsKey("drawn_message") ){
					
				// 値
				m_LooksArgs = new LooksArgs();
				m_LooksArgs.image_id = (string)_Looks["image_id"];
				m_LooksArgs.message = (string)_Looks["message"];
				m_LooksArgs.drawn_message = (string)_Looks["drawn_message"];

				// 特殊画像
				m_isSpecial = true;
				
				// ガチャドロップ前のメッセージセット
				view.gachaLayouts.messageSet(m_LooksArgs.drawn_message, m_LooksArgs.message);
			}
		}

		/// <summary>
		/// Polls each frame until the index and the GachaImages bundle have loaded. It then takes
		/// the sprite from the icon cache, or loads it from the bundle and caches it, so a later
		/// visit reuses the cached sprite.
		/// </summary>
		private IEnumerator loadAssetImages(string _imageID) {
			// assetbundle load
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("GachaImages/" + _imageID); // バンドルの素材を取得
			req.Request();

			while (!req.isDone){
				yield return null;
			}
			
			// image set
			string imagepath = ImageHelper.GetGachaImagePath(_imageID);
			Sprite spr = DI.Container.Get<SpriteCacheService>().getIconCache(imagepath);
			if (spr == null){
				AssetLoadService titleImageloader = DI.Container.Get<AssetLoadService>();
				spr = titleImageloader.LoadBundleAsset<UnityEngine.Sprite>(imagepath);
				DI.Container.Get<SpriteCacheService>().IconCache(imagepath, spr);
			}
			view.gachaLayouts.setSpecialBannerSprite(spr);
		}

		// ビューが付加されたとき
		private void OnViewAdd() {
			DI.Container.Get<SoundService>().Bgm.PlayMypageBGM();
			DI.Container.Get<SoundService>().Voice.Stop();
			if (isFreeGacha()) {
				DI.Container.Get<SoundService>().Voice.PlayFairy("v001", true);
			} else {
				DI.Container.Get<SoundService>().Voice.PlayFairy("v010", true);
			}
			
			StartFairyAnimation();
		}

		/// <summary>
		/// The special layout places the fairy higher and further right than the normal one,
		/// clearing room for the special banner and message.
		/// </summary>
		private void StartFairyAnimation() {
			
			if (m_isSpecial){
				view.LWFPX_fairy_Rect.anchoredPosition3D = new Vector3(-97f, 407f, 0f);
			}
			else{
				view.LWFPX_fairy_Rect.anchoredPosition3D = new Vector3(-354f, 314f, 0f);
			}

			view.LWFPX_fairy.Init();
			view.LWFPX_fairy.setCheckPoint_Event("showEffectEnd");
			// The handler is subscribed before PlayEndAction_Init starts playback, so the
			// showEffectEnd checkpoint reaches OnEndFairyAnimation.
			view.LWFPX_fairy.CheckPointEvent += OnEndFairyAnimation; // 演出終わりを感知する
			view.LWFPX_fairy.PlayEndAction_Init("showFromBottom");
			// Casting gacha_type passes 0 for GACHA and 1 for FREE_GACHA.
			view.gachaLayouts.messageSetActive(m_isSpecial, true, (int)m_args.gacha_type);
			view.gachaLayouts.MessageFadeIn(m_isSpecial);
		}

		// 演出終りを感知して処理
		private void OnEndFairyAnimation(string _mcName) {
			DI.Container.Get<TutorialService>().OnCheckPoint();
			ActivateButtons();
		}

		private void ActivateButtons() {
			view.adoptButton.onClick.AddListener(OnClickAdoptButton);
			view.notAcceptButton.onClick.AddListener(OnClickNotAcceptButton);
			view.postButton.onClick.AddListener(OnClickpostButton);
		}
		
		/// <summary>
		/// When the item popup closes, postInitialize runs again so the post button and balloons
		/// reflect whether the item is now in effect.
		/// </summary>
		private void OnClickpostButton() {
			ItemAction.Args args = new ItemAction.Args("supply", "post", true);
			dispatcher.AddPopupAction<ItemAction>(
				args,
			 	null,
				(r => {
					postInitialize();
				}),
				true);
		}

		/// <summary>
		/// Only event type 102 refreshes the post state. 102 is also the id that postInitialize
		/// passes to Initialize_isPostEffect.
		/// </summary>
		public void OnGlobalItemUsed(int eventType) {
			if(eventType == 102){
				postInitialize();
			}
		}

		// 便箋のエフェクトのイニシャライズ
		void postInitialize() {
			
			// チュートリアル判定
			TutorialService tutorial = DI.Container.Get<TutorialService>();
			// Outside the tutorial, the button is disabled while the post effect is on and enabled
			// otherwise, and the matching balloon is shown. During the tutorial the button is
			// disabled and both balloons and the header menu are hidden.
			if (tutorial.already == false) {
				UserStatus userStatus = engine.user.status;
				m_isPostOn = view.header_menu.Initialize_isPostEffect(userStatus, 102);
				
				if (m_isPostOn){
					// 一応使用中に変更
					view.postButton.interactable = false;
					// フキダシ変更
					view.PostBaloon_Used.gameObject.SetActive(true);
					view.PostBaloon_notUsed.gameObject.SetActive(false);
				}
				else{
					view.postButton.interactable = true;
					// フキダシ変更
					view.PostBaloon_notUsed.gameObject.SetActive(true);
					view.PostBaloon_Used.gameObject.SetActive(false);
				}
			}
			else {
				view.postButton.interactable = false;
				// フキダシ変更
				view.PostBaloon_Used.gameObject.SetActive(false);
				view.PostBaloon_notUsed.gameObject.SetActive(false);
				view.header_menu.gameObject.SetActive(false);
			}
		}

		// ガチャを受け入れたとき
		private void OnClickAdoptButton() {
			// At or above capacity, for example 100 cards with a maximum of 100, an error popup
			// opens and no draw is requested.
			if ((engine.user.status.cardCount) >= engine.user.status.maxCardCount) {
				dispatcher.AddPopupAction<GachaErrorFullEmployeeAction>();
				return;
			}

			
			if (isFreeGacha()) {	// 無料ガチャの場合
				DI.Container.Get<TutorialService>().OnClick();
				DeactivateButtons();
				engine.rpc.Call(
					Commands.Gacha.DrawFree(0),
					OnCompleteDraw
				);
			}
			else {
				// The callback subscribes OnAdopt to the popup's AcceptEvent once the popup is
				// added, so the buttons stay active until payment is confirmed.
				dispatcher.AddPopupAction<GachaMagicStonePopupAction>(
					null,
					(_ => dispatcher.GetAction<GachaMagicStonePopupAction>().AcceptEvent += OnAdopt)
				);
			}
		}

		// 取り消さず、魔石を支払ったとき
		private void OnAdopt() {
			DeactivateButtons();
			engine.rpc.Call(
				Commands.Gacha.Draw(0),
                OnCompleteDraw
            );
		}

		// ガチャを引いたとき
		private void OnCompleteDraw(JsonObject result) {
			// Marks the free draw as used before moving to the select screen.
			if (isFreeGacha()) {
				engine.user.gachaFreeDrown = true; // 引いたらTrueにする
			}
			engine.dispatcher.MoveAction<GachaSelectAction>();
		}

		// ガチャを拒否したとき
		private void OnClickNotAcceptButton() {
			if (isFreeGacha()) {
				StartCoroutine(PlayVoiceAndMoveAction());
			}
			else {
				DeactivateButtons();
				engine.dispatcher.MoveAction<MypageAction>();
			}
		}

		/// <summary>
		/// The coroutine yields nothing before its work, so the v008 voice starts and the move to
		/// MypageAction happens in the same frame.
		/// </summary>
		private IEnumerator PlayVoiceAndMoveAction() {
			DeactivateButtons();
			
			DI.Container.Get<SoundService>().Voice.Stop();
			DI.Container.Get<SoundService>().Voice.PlayFairy("v008", true);
			
			engine.dispatcher.MoveAction<MypageAction>();
            yield break;
		}

		/// <summary>
		/// Removing these listeners stops a second tap from starting another draw or screen move
		/// while the first is under way.
		/// </summary>
		private void DeactivateButtons() {
			view.adoptButton.onClick.RemoveListener(OnClickAdoptButton);
			view.notAcceptButton.onClick.RemoveListener(OnClickNotAcceptButton);
		}

		// BooleanModel
		private bool isFreeGacha(){
			switch(m_args.gacha_type) {
				case Views.GachaTopAction.GachaTopTypeParams.FREE_GACHA :
					return true;
				
				default :
					break;
			}
			return false;
		}
	}
	
	public class GachaTopView : Brirezo.Core.View {
		public Button adoptButton;
		public Button notAcceptButton;
		public Button postButton;
		public Or.UI.LWFPX LWFPX_fairy;
		public RectTransform LWFPX_fairy_Rect;
		public GachaLayout gachaLayouts;
		public HeaderMenu header_menu;
		public GameObject PostBaloon_notUsed;
		public GameObject PostBaloon_Used;
	}
}
