/*
 * Runs the title screen: when the view is moved to, it logs the user out and calls Setup, which on
 * APPSTORE waits until a savedata popup closes; Setup starts the chosen title music and wires the
 * buttons. A tap on the click area starts a chain of popups, each opened from the previous one's
 * removal callback: guest registration, savedata retrieval on guest platforms, world selection
 * when no world is set, login when not logged in, then naming on guest platforms, and finally the
 * Download coroutine. isClickable locks the start controls at the start of the chain and is turned
 * back on if the name popup closes without a name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;
using UniRx;
using DI = Or.DI;

namespace Brirezo.Views
{
    public partial class TitleAction : Brirezo.Core.Action<TitleView>
    {
        /// <summary>
        /// An empty path means no banner; LoadBannerEnable loads a sprite only when this is
        /// non-empty.
        /// </summary>
        private string m_loading_banner_path = string.Empty;
	                                  
		/// <summary>
		/// Asset bundle names grouped under the Shared, Sounds, Views and Lwfdatas prefixes.
		/// </summary>
		static readonly string[] BUNDLES = {
			"Shared/Common",
			"Shared/Equipments",
			"Shared/HeaderIcons",
			"Shared/Items",
			"Shared/PlayerSkills",
			"Shared/Recipes",
			"Shared/ShopItems",
			"Shared/QuestTitles",
			"Shared/TransmigrateIcon",
			"Shared/battle_status",
			"Shared/ShopExtraImages",
			"Sounds/BGM",
			"Sounds/SE",
			"Views/MypageView",
			"Views/QuestView",
			"Views/CharaStoryView",
			"Views/DeckView",
			"Views/GachaView",
			"Views/BattleView",
			"Lwfdatas/UI",
			"Lwfdatas/Battle",
		};

        /// <summary>
        /// Reading reflects only the click area, but setting also toggles the data select button
        /// and the cache clear button, which stays hidden off APPSTORE whatever the value.
        /// </summary>
        bool isClickable
        {
            get { return this.view.clickArea.interactable; }
            set
            {
                this.view.clickArea.interactable = value;
                this.view.dataSelectButton.gameObject.SetActive(value);
                CacheClearButtonActive(value);
            }
        }
        /// <summary>
        /// Logout clears the login state, so the start chain runs the login step again; on
        /// APPSTORE, Setup waits until the savedata popup has been removed.
        /// </summary>
        void OnViewMoved()
        {
            Services.TorvatraService torvatraService = DI.Container.Get<Services.TorvatraService>();
            torvatraService.SetWidgetVisibility(true);

            // ログインデータをリセット
            this.engine.user.Logout();
            if(engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                dispatcher.AddPopupAction<RegistrationGetSavedataAction>(
                    onRemovedAction: (r) => { Setup(); }
                );
            }
            else
            {
                Setup();
            }
        }

        /// <summary>
        /// Init must run before titleBGMplay because it loads the saved song index that playback
        /// uses.
        /// </summary>
        void Setup()
        {
            view.titleSound.Init();
            this.view.titleSound.titleBGMplay();
            this.SetupView();
        }

        void CacheClearButtonActive(bool _isActive)
		{
			if (this.engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				this.view.CacheClearButton.gameObject.SetActive(_isActive);
			}
			else
			{
				this.view.CacheClearButton.gameObject.SetActive(false);
			}
		}

        void SetupView()
        {
            // Example: on a non-guest platform, null savedata or a count of 1 hides the button,
            // while a count of 2 shows it; guest platforms always show it.
            bool displayDataSelect = this.engine.config.general.IS_GUEST_PLATFORM || (this.engine.user.savedata != null && this.engine.user.savedata.Count > 1);
            // Tapping the click area goes to OnClickStart, which opens the first popup of the
            // login chain.
            this.view.clickArea.OnClickAsObservable().Subscribe(_ => this.OnClickStart());
            this.view.dataSelectButton.OnClickAsObservable().Subscribe((_) => OnClickDataSelectButton());

            // デバッグ対応.
            this.view.dataSelectButton.gameObject.SetActive(displayDataSelect);

            // デバッグ対応.
            if (this.engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                this.view.CacheClearButton.gameObject.SetActive(true);
                this.view.CacheClearButton.OnClickAsObservable().Subscribe((_) => this.OnClickCacheClearButton());
            }
            else
            {
                this.view.CacheClearButton.gameObject.SetActive(false);
	
				// AndroidのタイトルはTAP TO STARTボタンの位置を調整する
				var  button = this.view.dataSelectButton.gameObject.GetComponentInChildren<RectTransform>();
				if (null != button)
				{
					button.anchoredPosition3D = new Vector3(
						button.anchoredPosition3D.x,
						2f,
						button.anchoredPosition3D.z);
				}
            }

			// Only the exact key "production" hides the platform id; any other value shows it and
			// makes it open the debug menu.
			if ("production" == engine.config.general.ENVIROMENT_KEY)
			{
				// テキストの内容消去.
				this.view.platformId.text = string.Empty;
			
				// ボタン無効処理.
				this.view.platformId.gameObject.SetActive(false);
			}
			else
			{
				// テキストの内容表示.
				this.view.platformId.text = this.engine.user.platformId;
			
				// ボタン有効処理.
				this.view.platformId.gameObject.SetActive(true);
				this.view.platformId.gameObject.GetComponent<Button>().OnClickAsObservable().Subscribe((_) => OnClickDebugButton());
			}

            // Resets the progress display to zero before any download starts.
            this.view.progressValue.text = "0";
            this.view.progressBar.normalizedValue = 0.0f;
            // Fades the download message's alpha toward 0.5 over one second and back again,
            // looping without end.
            iTween.ColorTo(this.view.downloadMessage.gameObject, iTween.Hash("time", 1.0f, "a", 0.5f, "looptype", iTween.LoopType.pingPong));
			
			//////パッケージユーザーで前ユーザーのプレゼント受け取りが残るのを回避(バッジ残ってる)
			//バックアップ箱を1度だけ表示する
			if (this.engine.config.general.SERVICE_PLATFORM == 	ServicePlatform.APPSTORE)
			{
				// The backup popup and the badge reset run only on APPSTORE, once per SetupView
				// call.
				PresentBackup();	
				//バッジ残ってるの対処。テレコムの検証端末でなるかも。
				LogPush.BadgeReset();
			}
        }

		void PresentBackup()
		{
			// The popup opens on every call until the stored preference reads "checked".
			if (PlayerPrefs.GetString("PresentBackupChecked") != "checked") 
			{
				this.dispatcher.AddPopupAction<PresentBackupPopupAction>(
					onRemovedAction: (r) => { }
					);
			}
			
		}

        void OnClickDataSelectButton()
        {
            dispatcher.AddPopupAction<RegistrationAction>();
        }

        void OnClickStart()
        {
            // Locking input first stops a second tap from starting the registration chain twice.
            this.isClickable = false;

            this.Registration();
        }

        void Registration()
        {
            // Each later step starts only from the previous popup's removal callback, so the steps
            // run strictly in order.
            this.dispatcher.AddPopupAction<RegistrationGuestAccountAction>(
                onRemovedAction: (r) => GetSavedata()
            );
        }

        void GetSavedata()
        {
            // Guest platforms fetch savedata here, after guest registration, before choosing a
            // world.
            if (this.engine.config.general.IS_GUEST_PLATFORM)
            {
				// AppStoreではここでセーブデータを取得しておく
                this.dispatcher.AddPopupAction<RegistrationGetSavedataAction>(
                    onRemovedAction: (r) => WorldSelect()
                );
            }
            else
            {
                WorldSelect();
            }
        }

        void WorldSelect()
        {
            // With IS_DEBUG_LOGIN set, a null world skips the selection popup and goes straight to
            // Login.
            if (this.engine.user.world == null && !this.engine.config.general.IS_DEBUG_LOGIN)
            {
                this.dispatcher.AddPopupAction<RegistrationWorldSelectAction>(
                    onRemovedAction: (r) => this.Login()
                );
            }
            else
            {
                this.Login();
            }
        }

        private void Login()
        {
            // After login this shows the world panel and name, sends the world id and the current
            // local time as yyyyMMddHHmmss to the service, then moves on to naming.
            System.Action nextAction = () =>
            {
                this.view.world.SetActive(null != this.engine.user);
                this.view.worldName.text = string.Format("World: {0}", this.engine.user.worldName);
                var metaps = DI.Container.Get<MetapsService>();
                {
                    metaps.SetAttribute_WorldId(this.engine.user.worldId.ToString());
                    metaps.SetAttribute_LastLogin(DateTime.Now.ToString("yyyyMMddHHmmss"));
                }
                this.SetGuestName();
            };

            // Once login
            if (!this.engine.user.isLoggedin)
            {
                // The third argument is the removal callback; the last is a fully transparent
                // color.
                this.dispatcher.AddPopupAction<RegistrationLoginAction>(
                    null,
                    null,
                    (r) => nextAction.Invoke(),
                    true,
                    new NullableColor(0f, 0f, 0f, 0f)
                );
            }
            else
            {
                nextAction.Invoke();
            }
        }

        private void SetGuestName()
        {
            // Set name
            System.Action nextAction = () =>
            {
                this.StartCoroutine(this.Download());
            };

            // Naming is asked only on guest platforms with an empty commonName; if the popup
            // closes still without a name, input is unlocked so a new tap restarts the chain from
            // Registration.
            if (this.engine.config.general.IS_GUEST_PLATFORM && string.IsNullOrEmpty(this.engine.user.status.commonName))
            {
                this.dispatcher.AddPopupAction<RegistrationNameAction>(
                    onRemovedAction: (r) =>
                    {
                        if (!string.IsNullOrEmpty(this.engine.user.status.commonName))
                            nextAction.Invoke();
                        else
                            this.isClickable = true;
                    }
                );
            }
            else
            {
                nextAction.Invoke();
            }
        }

        private void LoadBannerEnable()
        {
            // The string comparison is by value, so any non-empty path passes.
            if(this.m_loading_banner_path != string.Empty)
            {
                // The banner starts at alpha 0 so it stays invisible until LoadingBannerFader
                // raises it.
                this.view.loading_banner.color = new Color(1, 1, 1, 0);
                AssetLoadService asset_load = DI.Container.Get<AssetLoadService>();
                this.view.loading_banner.sprite = asset_load.LoadBundleAsset<Sprite>(this.m_loading_banner_path);

                this.view.loading_banner.gameObject.SetActive(true);
                StartCoroutine(LoadingBannerFader());

            }
        }

        /// <summary>
        /// Gate for LoadingBannerFader: while false, the fade waits without changing alpha.
        /// </summary>
        bool isLoadBannerEnable = false;

        /// <summary>
        /// Each frame with the gate open adds 0.05 to alpha, so a full fade takes about 20 frames;
        /// the value is clamped to 1 and the loop then ends.
        /// </summary>
        IEnumerator LoadingBannerFader()
        {
            bool isFadeIn = true;
            float bannerAlpha = 0;
            while(isFadeIn)
            {
                if(this.isLoadBannerEnable)
                {
                    bannerAlpha += 0.05f;
                    if(bannerAlpha >= 1)
                    {
                        bannerAlpha = 1;
                        isFadeIn = false;
                    }
                    this.view.loading_banner.color = new Color(1, 1, 1, bannerAlpha);
                }
                
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Saves user settings, waits for purchase setup on GOOGLEPLAY only, then moves to
        /// StartAction; APPSTORE moves on right away.
        /// </summary>
        IEnumerator NextAction()
        {
            var settings = DI.Container.Get<UserSettingsService>();
            settings.Save();
            var config = DI.Container.Get<ConfigService>();
            switch (config.general.SERVICE_PLATFORM)
            {
            case ServicePlatform.APPSTORE: break;
            case ServicePlatform.GOOGLEPLAY:
                yield return DI.Container.Get<PurchaseService>().Initialize();
                break;
            }
            this.dispatcher.MoveAction<StartAction>();
        }

        void OnClickCacheClearButton()
        {
            dispatcher.AddPopupAction<CacheClearPopupAction>();
        }

        void OnClickDebugButton()
        {
            dispatcher.AddPopupAction<DebugMenuAction>();
        }

        /// <summary>
        /// Loads the index, then the bundle for the event, for example id 12 gives
        /// "EventMenuButton/12", and yields once per frame until the request is done.
        /// </summary>
        private IEnumerator LoadEventMenuButtonAsset(int eventID)
        {
            Services.ParallelRequest request = new Services.ParallelRequest();
            request.LoadIndex(null);
            request.LoadBundleAsync("EventMenuButton/" + eventID.ToString(), null);
            request.Request(null);
            while(!request.isDone) yield return null;
        }

        /// <summary>
        /// The service is looked up in the container on every access.
        /// </summary>
        Services.TutorialService tutorial { get { return DI.Container.Get<Services.TutorialService>(); } }
    }
}
