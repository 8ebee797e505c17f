/*
 * Runs the top screen of event 17042801. OnViewLoad works in a fixed order. Event images are
 * downloaded unless the sprite cache flag says they are cached. Then LWF data and background music
 * load, the event state is fetched, and an entry log is saved. Only after that are sprites
 * assigned, music started, the new-item badge set, buttons wired and, on first access, the how-to
 * popup opened. Buttons lead to the my page, gacha, quest and shop screens, and a short lock
 * absorbs rapid repeat taps. A purchase in the shop popup updates the displayed event item count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using Or.UI;

namespace Brirezo.Views
{
    public class Event17042801Action : Brirezo.Core.Action<Event17042801View>
    {
        /// <summary>
        /// Used to build image paths and passed to the how-to popup.
        /// </summary>
        private int  m_event_id = 17042801;
        private string m_bgmName   = "story";
        /// <summary>
        /// True for a short time after a button press; every button handler returns early while it
        /// is set.
        /// </summary>
        private bool m_isButtonClick = false;
        private bool m_isFirstAccess = false;
        private bool m_isAddShopItem = false;
        private int  m_event_item_quantity;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The cache is cleared and the bundle downloaded only when the flag reports no cached
            // images; otherwise setSprite reads the cache.
            if(!Or.DI.Container.Get<SpriteCacheService>().getIsEventImageCache()){
                Or.DI.Container.Get<SpriteCacheService>().EventImageCacheClear();
                yield return StartCoroutine(this.loadAssetImages());
            }
            yield return StartCoroutine(this.LoadAssetLwf());
            yield return StartCoroutine(this.LoadBgm());
            // Must finish before SetShopNew and FirstAccess read the flags it fills.
            yield return StartCoroutine(this.SetParams());
            yield return StartCoroutine(this.SavaEnterLog());
            // Sprites are assigned only after the bundles have loaded, since on a cache miss
            // setSprite reads them from the bundle.
            this.SetImage();
            this.SetBgm();
            this.SetShopNew();
            this.SetListener();
            this.FirstAccess();
        }

        private void MoveMypage()
        {
            dispatcher.MoveAction<MypageAction>();
        }
        

        /// <summary>
        /// Requests the event image bundle and waits one frame at a time until the request reports
        /// done.
        /// </summary>
        private IEnumerator loadAssetImages(){
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("EventImages/17042801/");
            req.Request();

            while(req.isDone != true){
              yield return null;
            }
        }

        IEnumerator LoadAssetLwf(){
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("LwfdatasEvent/17042801/");
            req.Request();

            while(req.isDone != true){
              yield return null;
            }
        }

        IEnumerator LoadBgm(){
            var sound = Or.DI.Container.Get<SoundService>();
            yield return StartCoroutine(sound.loadBGMs(new string[]{ this.m_bgmName }));
        }

        IEnumerator SetParams(){
            var response = this.engine.rpc.ObtainResponse();
            yield return this.engine.rpc.CallWait(Event17042801.Get(), response);
            // Every field is optional; a missing key keeps its default, so the quantity stays 0
            // and both flags stay false.
            var event_17042801 = (JsonDictionary)response.result;
            if(event_17042801.ContainsKey("event_item_data")){
                this.m_event_item_quantity = (int)event_17042801["event_item_data"]["quantity"];
            }
            if(event_17042801.ContainsKey("is_first_access")){
                this.m_isFirstAccess = (bool)event_17042801["is_first_access"];
            }
            if(event_17042801.ContainsKey("is_add_shop_item")){
                this.m_isAddShopItem = (bool)event_17042801["is_add_shop_item"];
            }
            this.refreshResources();
        }

        public void refreshResources()
        {
            view.EventItem.text = this.m_event_item_quantity.ToString();
        }

        IEnumerator SavaEnterLog(){
            yield return engine.rpc.CallWait(Event17042801.SaveEnterLog(), null);
            yield break;
        }

        private void FirstAccess(){
            if(this.m_isFirstAccess){
                this.HowToInit(this.m_isFirstAccess);
            }
        }

        private void SetShopNew() {
            view.ShopNew.SetActive(this.m_isAddShopItem);
        }

        private void SetImage(){
            this.view.lwf_Bg.Init();
            this.setSprite("title", this.view.TitleImage);
            this.setSprite("top", this.view.TopImage);
            this.setSprite("quest", this.view.QuestImage);
            this.setSprite("btn_quest", this.view.QuestButtonImage);
            this.setSprite("trade", this.view.ShopImage);
            this.setSprite("btn_trade", this.view.ShopButtonImage);
            this.setSprite("btn_accept", this.view.GachaButtonImage);
            this.setSprite("copyright", this.view.CopylightImage);
            this.setHowtoSprite();
            this.setIsEventImageCache();
        }
        /// <summary>
        /// Gets one image by name. On a cache miss it loads the sprite from the bundle and stores
        /// it in the cache; otherwise it reads the cache. Either way, the result goes onto the
        /// given Image.
        /// </summary>
        private void setSprite(string _imagename, Image _image){
            string iconMenuPath = ImageHelper.GetEventImagePath(this.m_event_id, _imagename, ImageHelper.EventImageTypes.PNG);
            Sprite EventSprite = null;
            if(!Or.DI.Container.Get<SpriteCacheService>().getIsEventImageCache()){
                var assetLoad = Or.DI.Container.Get<AssetLoadService>();
                EventSprite = assetLoad.LoadBundleAsset<Sprite>(iconMenuPath);
                Or.DI.Container.Get<SpriteCacheService>().EventImageCache(iconMenuPath, EventSprite);
            } else {
                EventSprite = Or.DI.Container.Get<SpriteCacheService>().getEventImageCache(iconMenuPath);
            }
            _image.sprite = EventSprite;
        }
        /// <summary>
        /// Only stores the how-to image in the cache; no Image on this screen is assigned from it.
        /// </summary>
        private void setHowtoSprite(){
            if(!Or.DI.Container.Get<SpriteCacheService>().getIsEventImageCache()){
                string iconMenuPath = ImageHelper.GetEventImagePath(this.m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
                var assetLoad = Or.DI.Container.Get<AssetLoadService>();
                Sprite EventSprite = assetLoad.LoadBundleAsset<Sprite>(iconMenuPath);
                Or.DI.Container.Get<SpriteCacheService>().EventImageCache(iconMenuPath, EventSprite);
            }
        }
        /// <summary>
        /// Sets the cache flag when all seven checked Image fields are set and the how-to image is
        /// in the cache. It clears the flag if any checked field is null. If the fields are set but
        /// the how-to image is missing, the flag is left unchanged.
        /// </summary>
        private void setIsEventImageCache() {
            if(this.view.TitleImage != null && this.view.TopImage != null
                && this.view.QuestImage != null && this.view.QuestButtonImage != null
                && this.view.ShopImage != null && this.view.ShopButtonImage != null
                && this.view.GachaButtonImage != null) {
                var iconMenuPath = ImageHelper.GetEventImagePath(this.m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
                if(Or.DI.Container.Get<SpriteCacheService>().getEventImageCache(iconMenuPath) != null) {
                    Or.DI.Container.Get<SpriteCacheService>().setIsEventImageCache(true);
                }
            } else {
                Or.DI.Container.Get<SpriteCacheService>().setIsEventImageCache(false);
            }
        }

        private void SetBgm(){
           engine.sound.Bgm.Play(this.m_bgmName);
        }

        private void SetListener() {
            // Both header buttons lead to the my page.
            this.view.Header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<MypageAction>();
            });

            this.view.Header.homeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<MypageAction>();
            });

            this.view.HowToButton.onClick.AddListener(OnClickHowToButton);
            this.view.GachaButton.onClick.AddListener(OnClickGachaButton);
            this.view.QuestButton.onClick.AddListener(OnClickQuestButton);
            this.view.ShopButton.onClick.AddListener(OnClickShopButton);
        }

        /* ダイアログを表示 */
        private void OnClickHowToButton()
        {
            if (this.m_isButtonClick == true) {
                return;
            }
            this.SetIsButtonClick();
            var services = Or.DI.Container.Get<SoundService>();
            services.Se.Play(SystemSoundType.Codes.CLICK);
            this.HowToInit();
        }

        private void HowToInit(bool _isFirst = false){
            HowToPopupAction.Args args = new HowToPopupAction.Args(_isFirst, m_event_id);
            // Forwards the first-access flag with the event id; the result callback does nothing.
            dispatcher.AddPopupAction<HowToPopupAction>(args, null, (result) => {
           });
        }

        private void SetIsButtonClick(){
            StopCoroutine(this.ButtonClickTimer());
            StartCoroutine(this.ButtonClickTimer());
        }

        /// <summary>
        /// Holds the click lock for 0.05 seconds, then releases it.
        /// </summary>
        IEnumerator ButtonClickTimer() {
            this.m_isButtonClick = true;
            yield return new WaitForSeconds(0.05f);
            this.m_isButtonClick = false;
        }

        /// <summary>
        /// ガシャ画面
        /// </summary>
        public void OnClickGachaButton()
        {
            if (this.m_isButtonClick == true) {
                return;
            }
            this.SetIsButtonClick();
            dispatcher.MoveAction<GachaAction>();
        }

        /// <summary>
        /// クエスト画面
        /// </summary>
        public void OnClickQuestButton()
        {
            if (this.m_isButtonClick == true) {
                return;
            }
            this.SetIsButtonClick();
            // Stores quest mode "quest" and tab "special" in the user settings before moving to
            // the quest screen.
            engine.userSettings.lastQuestMode    = "quest";
            engine.userSettings.currentQuestTab  = "special";
            dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
        }

        public void OnClickShopButton()
        {
            if (this.m_isButtonClick == true) {
                return;
            }
            this.SetIsButtonClick();
            // Only a Result reporting a purchase replaces the shown event item count with its
            // quantity.
            dispatcher.AddPopupAction<Event17042801ShopPopupAction>(null, null, (result) => {
                var s_result = result as Event17042801ShopPopupAction.Result;
                if (s_result != null && s_result.isBought == true) {
                    this.m_event_item_quantity = s_result.quantity;
                    this.refreshResources();
                }
            });
        }
    }
}
