/*
 * Drives the menu screen. On view load it caches the user status and the hint-site URL, adds event
 * buttons to the left column outside the tutorial, and refreshes the mail, gacha, mission and shop
 * badges and the feature buttons' interactable state. It then signals a tutorial checkpoint.
 * OnViewAdd wires the buttons to screen moves, popups, web views or the external browser, and adds
 * the boss shop entry. addLeftButtonCount is raised by CheckEvent and setLargeBossGate and read by
 * setNullButton, so its result is right only after both have run. Three public handlers wait for a
 * dispatcher routine and then refresh one badge.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views.Menu;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class MenuAction : Action<MenuView>
    {
        /// <summary>
        /// Empty means there is no hint site. setBannerButton then hides the banner; otherwise the
        /// banner opens this URL.
        /// </summary>
        private string m_hintsSiteURL = string.Empty;
        /// <summary>
        /// Status snapshot taken in OnViewLoad and read by setLargeBossGate, whereas
        /// CheckShowLeftButtons rereads engine.user.status.
        /// </summary>
        private UserStatus   m_status;
        /// <summary>
        /// Number of entries added to the left column. setNullButton treats 0, 1 and larger counts
        /// differently.
        /// </summary>
        private int addLeftButtonCount = 0;
		
        /// <summary>
        /// Resolved from the DI container on each access rather than cached.
        /// </summary>
        TutorialService tutorial { get { return Or.DI.Container.Get<TutorialService>(); } }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this.dispatcher.BroadcastEvent ("OnMenuOpen");
	        this.m_status = this.engine.user.status;

	        // ヒント
	        if(engine.master.Get<Queries.HintSite>().enable)
	        {
	        	m_hintsSiteURL = engine.master.Get<Queries.HintSite>().url;
	        }
	        else
	        {
		        m_hintsSiteURL = string.Empty;
	        }
	        
	        // Event buttons are added only when the tutorial is neither on standby nor flagged
	        // already. Otherwise the left column gets no event entries from here.
	        if (!this.tutorial.standby && !this.tutorial.already)
	        {
                // CheckEvent yields only at its end, so StartCoroutine runs it to completion right
                // here. addLeftButtonCount is therefore already updated when this call returns.
                this.StartCoroutine(this.CheckEvent ());
	        }
	        
	        this.CheckGachaInformation();
	        this.CheckMailInformation ();
	        this.CheckMissionInformation();
	        this.CheckShopInformation ();
            this.CheckShowLeftButtons();
            
            Or.DI.Container.Get<TutorialService>().OnCheckPoint();
	        
            yield break;
        }
	    
	    private IEnumerator CheckEvent()
        {
	        // With events disabled or a null ID list, no buttons are added and the count is
	        // unchanged.
	        if (EventHelper.enableEvent) {
		        var event_ids = EventHelper.getNowEventMainIDs();
		        
                if (event_ids != null)
                {
                    event_ids.Reverse();
                    foreach (var _event_id in event_ids)
                    {
                        // Each event gets a fresh copy of EventButtonObj. The template must carry
                        // a LeftAreaButton, because the code below calls into the result of
                        // GetComponent.
                        GameObject obj = Instantiate(this.view.EventButtonObj);
                        // SetParent appends each copy as the last child, so the left column
                        // follows the iteration order of the list after Reverse.
                        obj.transform.SetParent(this.view.LeftContentRoot);

                        var lab = obj.GetComponent<LeftAreaButton>();
                        lab.setButton(_event_id);
                        // ButtonEvent is invoked directly on click, so this handler has to be
                        // attached before the button can be pressed.
                        lab.ButtonEvent += this.OnClickEventButton;

                        obj.SetActive(true);
                        
                        this.addLeftButtonCount += 1;
                    }
                }
	        }
	        
	        yield break;
        }
        
        /// <summary>
        /// ID 0 is the default of LeftAreaButton.setButton. It is ignored here, as are all clicks
        /// while events are disabled.
        /// </summary>
        private void OnClickEventButton(int _id)
        {
            if (EventHelper.enableEvent && _id != 0) {
                this.dispatcher.MoveEventView(_id);
            }
        }

        /// <summary>
        /// Waits for the dispatcher's mission-count routine to finish, then refreshes the mission
        /// badge.
        /// </summary>
        public void OnGlobalMissionReceive ()
		{
			StartCoroutine (CheckReceiveMission ());
		}

		IEnumerator CheckReceiveMission ()
		{
			yield return dispatcher.setMissionCountInit ();
			CheckMissionInformation ();
			yield break;
		}

        private void OnClickBossShopButton()
        {
            this.dispatcher.AddPopupAction<LargeBossShopAction>();
        }
        
        // メールお知らせ表示
        private void CheckMailInformation()
        {
            // The badge is reset first, so it ends hidden unless the mail count is positive.
            this.view.mailInformation.SetActive(false);
            
            if (this.dispatcher.m_MailCount > 0)
            {
                this.view.mailInformation.SetActive(true);
            }
        }
        
        // ガチャお知らせ表示
        private void CheckGachaInformation()
        {
            this.view.gachaInformation.SetActive(false);
            
            if( this.dispatcher.m_canGachaFree )
            {
                this.view.gachaInformation.SetActive(true);
            }
        }
        
        // ミッション
		private void CheckMissionInformation()
		{
			// For example, a count of 3 shows the mission badge, while 0 or less hides it.
			if (dispatcher.m_MissionCount > 0) {
				view.missionInformation.SetActive(true);
			} else {
				view.missionInformation.SetActive(false);
			}
		}

        private void CheckShopInformation ()
        {
            view.shopInformation.SetActive (false);
            if (this.dispatcher.m_itemShopHasNew) {
                view.shopInformation.SetActive (true);
            }
        }

        public void OnShopViewRemove ()
        {
            // Nothing is refreshed when no new shop items are flagged, so the badge keeps the
            // state CheckShopInformation last gave it.
            if (this.dispatcher.m_itemShopHasNew) {
                StartCoroutine (CheckRemoveShop ());
            }
        }

        IEnumerator CheckRemoveShop ()
        {
            yield return dispatcher.setShopHasNewInit ();
            CheckShopInformation ();
            yield break;
        }

        /// <summary>
        /// Follows the same pattern as the mission handler, for the mail count and mail badge.
        /// </summary>
        public void OnGlobalGetMail ()
		{
			StartCoroutine (CheckReceiveMail ());
		}

		IEnumerator CheckReceiveMail ()
		{
			yield return dispatcher.setMailCountInit ();
			CheckMailInformation ();
			yield break;
		}

        /// <summary>
        /// Territory, battlefield and dungeon follow their opened flags. Quest, character, compose
        /// and formation are set interactable unconditionally.
        /// </summary>
        private void CheckShowLeftButtons()
        {
            var status = this.engine.user.status;

            if (status.isTerritoryOpened) {
                this.view.territoryButton.interactable = true;
            } else {
                this.view.territoryButton.interactable = false;
            }

            if (status.isBattleFieldOpened) {
                this.view.battleFieldButton.interactable = true;
            } else {
                this.view.battleFieldButton.interactable = false;
            }

            if (status.isDungeonOpened) {
                this.view.dungeonButton.interactable = true;
                // dungeonButton must also carry a LeftAreaButton. Its defcon badge is refreshed
                // only while the dungeon is open, so a closed dungeon keeps the icons as they
                // were.
                var lab = this.view.dungeonButton.gameObject.GetComponent<LeftAreaButton>();
                lab.setDungeonBadge(status);
            } else {
                this.view.dungeonButton.interactable = false;
            }

            this.view.questButton.interactable = true;
            this.view.charaButton.interactable = true;
            this.view.composeButton.interactable = true;
            this.view.formationButton.interactable = true;
        }
        
        /// <summary>
        /// Relies on m_hintsSiteURL and m_status from OnViewLoad. setLargeBossGate has to run
        /// before setNullButton here, so the boss shop entry is included in the count.
        /// </summary>
        private void OnViewAdd()
        {
            this.view.header.closeButton.interactable = true;
            this.view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.BroadcastEvent("OnMenuClose");
                this.RemoveSelf();
            });
            
            this.view.header.homeButton.interactable = true;
            this.view.header.homeButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<MypageAction>();
            });
            
            // クエスト
            this.view.questButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.engine.userSettings.lastQuestMode = "quest";
                this.dispatcher.MoveAction<QuestAction>();
            });
            
            // イベント
            this.view.battleFieldButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<BattlefieldTopAction>();
            });
            
            // 領地
            this.view.territoryButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<TerritoryAction>();
            });
            
            this.view.charaButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<AllUnitAction>();
                Or.DI.Container.Get<TutorialService>().OnClick();
            });
            
            this.view.formationButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<DeckAction>();
            });
            
            this.view.composeButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<ComposeAction>();
            });
            
            // ダンジョン
            this.view.dungeonButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<DungeonAction>();
            });
            
            this.view.itemButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.AddPopupAction<ItemAction>();
            });
            
            this.view.gachaButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<GachaAction>();
            });

            // FAQ, guide and information all open the same web view base, differing only in
            // endpoint.
            this.view.faqButton.OnClickAsObservable().Subscribe(_ =>
            {
                Or.DI.Container.Get<WebViewService>().Open(this.GetWebViewUrl("/faq/"));
            });

            this.view.missionButton.OnClickAsObservable().Subscribe(_ => {
                this.dispatcher.AddPopupAction<MissionAction>();
            });
            
            // メール
            this.view.mailButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.AddPopupAction<MailAction>();
            });

            this.view.guideButton.OnClickAsObservable().Subscribe(_ =>
            {
                Or.DI.Container.Get<WebViewService>().Open(this.GetWebViewUrl("/guide/"));
            });
            
            this.view.collectionButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<LibraryAction>();
            });
            
            this.view.informationButton.OnClickAsObservable().Subscribe(_ =>
            {
                Or.DI.Container.Get<WebViewService>().Open(this.GetWebViewUrl("/information/"));
            });
            
            // オプション
            this.view.optionButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.AddPopupAction<OptionAction>();
            });
            
            this.view.shopButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.AddPopupAction<ShopAction>();
            });

	        this.view.AchievementButton.OnClickAsObservable().Subscribe(_ => {
		        dispatcher.MoveAction<AchievementAction>();
            });
            
            // Set from the platform here, but line 645 later sets the object active only on TORVATRA.
            this.view.serialcodeButton.enabled = this.view.serialcodeButton.image.enabled = Types.ServicePlatform.APPSTORE != this.engine.config.general.SERVICE_PLATFORM;
            this.view.serialcodeButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The serial and breakdown pages get the user ID and session ID as query
                // parameters on the endpoint, before GetWebViewUrl prefixes it.
                var url = this.GetWebViewUrl($"/serial/?user_id={this.engine.user.userId}&session_id={this.engine.user.sessionId}");
                Or.DI.Container.Get<WebViewService>().Open(url);

            });
            
            this.view.breakdownButton.OnClickAsObservable().Subscribe(_ =>
            {
                var url = this.GetWebViewUrl($"/shinestone/?user_id={this.engine.user.userId}&session_id={this.engine.user.sessionId}");
                Or.DI.Container.Get<WebViewService>().Open(url);
            });
            
            this.view.transmigrationButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<TransmigrationAction>();
            });
            // Visibility follows isTransmigrationOpened only at the moment OnViewAdd runs.
            this.view.transmigrationButton.gameObject.SetActive(engine.user.status.isTransmigrationOpened);
            
            this.view.titleButton.OnClickAsObservable().Subscribe(_ =>
            {
                this.dispatcher.MoveAction<TitleAction>();
            });

            // Only the click target differs by platform. GOOGLEPLAY opens the terms page in the
            // external browser, and any other platform opens RuleAction as a popup. On TORVATRA
            // the rule button is hidden further down.
            if (this.engine.config.general.SERVICE_PLATFORM == ServicePlatform.GOOGLEPLAY) {
                this.view.ruleButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.OpenTermsWeb();
                });
            } else {
                this.view.ruleButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.OpenTermsView();
                });
            }
	        
	        // Must come before setNullButton, because it may add the boss shop button to
	        // addLeftButtonCount.
	        setLargeBossGate();

            this.view.inquiryButton.OnClickAsObservable().Subscribe(_ =>
            {
                var baseUrl = this.engine.config.general.LOGIN_URI;
                var inquiryPath = this.engine.config.general.INQUIRY_PATH;
                var guestPlatformId = this.engine.user.guestPlatformId;
                // The platform goes into the URL as its integer value, so an enum value of 2
                // becomes the segment "2".
                var servicePlatform = ((int)this.engine.config.general.SERVICE_PLATFORM).ToString();
                var guestSecureToken = this.engine.user.guestSecureToken;
                
                // Unlike the web view pages, the inquiry page opens in the external browser
                // through Application.OpenURL.
                var url = PathHelper.Combine(baseUrl, inquiryPath, guestPlatformId, servicePlatform, guestSecureToken);

                Application.OpenURL(url);
            });

	        // バナー
	        this.setBannerButton();
	        
            // Dmmのみ使用禁止処理
            var enableAppStoreBilling = this.engine.config.general.SERVICE_PLATFORM == ServicePlatform.TORVATRA;
            // Serial code shows only on TORVATRA, while rules and inquiry are hidden there.
            this.view.serialcodeButton.gameObject.SetActive(enableAppStoreBilling);
            this.view.ruleButton.gameObject.SetActive(!enableAppStoreBilling);
            this.view.inquiryButton.gameObject.SetActive(!enableAppStoreBilling);
	        
	        // nullButton
	        this.setNullButton();
        }

		private void setBannerButton() {
			// When the HintSite master entry is disabled, m_hintsSiteURL is empty and the banner
			// is hidden with no click handler.
			if(m_hintsSiteURL != string.Empty) {
				this.view.BannerButton.gameObject.SetActive(true);
				this.view.BannerButton.interactable = true;
				this.view.BannerButton.OnClickAsObservable().Subscribe(_ => {
					Application.OpenURL(m_hintsSiteURL);
				});
			}
			else {
				this.view.BannerButton.gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// Joins four parts in order with PathHelper.Combine: app URI, service platform path,
        /// webview path, then the endpoint.
        /// </summary>
        private string GetWebViewUrl(string endpoint)
        {
            var url = PathHelper.Combine(
                this.engine.config.general.APP_URI,
                this.engine.config.general.SERVICE_PLATFORM_PATH,
                this.engine.config.general.WEBVIEW_PATH,
                endpoint);

            return url;
        }

        /// <summary>
        /// Used only by OpenTermsWeb, which is wired only on GOOGLEPLAY.
        /// </summary>
        const string GooglePlayTermsUri = "https://support.game.example/terms_googleplay.html";
        
        private void setLargeBossGate()
        {
	        // The ranking button needs only the release flag, while the boss shop entry also needs
	        // debut and an open event. For example, released but not debuted shows ranking and
	        // adds nothing to the left column.
	        if (m_status.isLARGE_BOSS_RELEASE()) {
                this.view.RankingButton.gameObject.SetActive(true);

		        // Exactly "production" selects the production ranking host, and any other key
		        // selects the test host. In both cases infoAccessToken becomes the last path
		        // segment.
		        if("production" == engine.config.general.ENVIROMENT_KEY)
		        {
				    this.view.RankingButton.OnClickAsObservable().Subscribe(_ => {
				        var url = string.Format("https://info.game.example/boss/ranking/{0}", engine.user.infoAccessToken);
				        Or.DI.Container.Get<WebViewService>().Open(url);
				    });
		        }
		        else
		        {
					this.view.RankingButton.OnClickAsObservable().Subscribe(_ => {
				        var url = string.Format("https://test-login.game.example/info/boss/ranking/{0}", engine.user.infoAccessToken);
				        Or.DI.Container.Get<WebViewService>().Open(url);
				    });
		        }
		            
                if (m_status.isLARGE_BOSS_DEBUT()) {
		            if (m_status.isLARGE_BOSS_EVENT_OPEN()) {
		            	GameObject obj = Instantiate(this.view.BossShopButtonObj);
		            	obj.transform.SetParent(this.view.LeftContentRoot);
	                    obj.SetActive(true);
		            	
		            	var lab = obj.GetComponent<LeftAreaBossShopButton>();
		            	lab.setButton();
			            lab.ButtonEvent += this.OnClickBossShopButton;
	                    
	                    // Counted together with event buttons for setNullButton.
	                    this.addLeftButtonCount += 1;
		            }
                }
	        } else {
                this.view.RankingButton.gameObject.SetActive(false);
            }
        }

        private void setNullButton() 
        {
        	// With 0 added buttons, scrolling is disabled, the arrow is hidden and the placeholder
        	// is shown. With 1, scrolling and the arrow are off and the placeholder is hidden.
        	// With 2 or more, scroll and arrow are left untouched and the placeholder is hidden.
        	if (this.addLeftButtonCount <= 1) {
                this.view.LeftMenuScrollRect.enabled = false;
                this.view.LeftMenuArrow.SetActive(false);
            }
        	bool isNullButton = false;
        	if (this.addLeftButtonCount == 0) {
        		isNullButton = true;
        	}
            this.view.NullButtonObj.SetActive(isNullButton);
        }

        private void OpenTermsView()
        {
            this.dispatcher.AddPopupAction<RuleAction>();
        }

        private void OpenTermsWeb()
        {
            Application.OpenURL(MenuAction.GooglePlayTermsUri);
        }
    }
}
