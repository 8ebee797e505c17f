/*
 * Drives the event top screen. Loading runs in a fixed order: the event image bundle (only when
 * the sprite cache is not flagged complete), the animation bundle, BGM, event state from the
 * server and an enter log, and only then are images, music and button listeners set and arrival
 * popups chained. Event state lives in member fields refreshed by SetParams, which also updates
 * the shop badge, mission exclamation and item count; the mission and shop popups call it again
 * when they close. A short click lock shared by the buttons stops rapid taps from opening two
 * screens.
 */
using System.Collections;
using System.Collections.Generic;

using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
  public class Event17113001Action : Action<Event17113001View>
  {
    #region private

    /// <summary>
    /// Click lock checked by the how-to, mission, gacha, quest and shop buttons; see
    /// ButtonClickTimer.
    /// </summary>
    private bool m_isButtonClick = false;
    private int m_event_id = 17113001;
    private bool m_isFirstAccess = false;
    private bool m_isUpdateShopItem = false;
    private bool m_mission_new_attained = false;
    private int m_event_item_quantity;
    private string m_bgmName = "story";
    private JsonDictionary m_FirstAddItem;
    private JsonDictionary m_XmasAddItem;

    #endregion
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      // The image bundle is loaded only when the cache has not been flagged complete; clearing
      // first drops any entries cached before.
      if(Container.Get<SpriteCacheService>().getIsEventImageCache()== false){
        Container.Get<SpriteCacheService>().EventImageCacheClear();
        yield return StartCoroutine(loadAssetImages());
      }


      yield return StartCoroutine(LoadAssetLwf());
      yield return StartCoroutine(LoadBgm());
      yield return StartCoroutine(SetParams(true));
      yield return StartCoroutine(SavaEnterLog());
      // SetImage comes after the bundle loads because, with the cache flag off, setSprite reads
      // sprites straight from the bundles.
      SetImage();
      SetBgm();
      SetListener();
      // FirstAccess runs last so reward and how-to popups open over a fully set up screen.
      FirstAccess();
    }
    void MoveMypage(){
      dispatcher.MoveAction<MypageAction>();
    }

    IEnumerator loadAssetImages()
    {
      var req = new ParallelRequest();
      req.LoadIndex();
      req.LoadBundleAsync("EventImages/17113001/");
      req.Request();
      while (!req.isDone) {
        yield return null;
      }
    }

    IEnumerator LoadAssetLwf()
    {
      var req = new ParallelRequest();
      req.LoadIndex();
      req.LoadBundleAsync("LwfdatasEvent/17113001/");
      req.Request();
      while (!req.isDone) {
        yield return null;
      }
    }

    IEnumerator LoadBgm(){
      var sound      = Container.Get<SoundService>();
      yield return StartCoroutine(sound.loadBGMs (new[]{m_bgmName}));
    }

    /// <summary>
    /// Each key is optional; a missing key leaves the field's previous value, so repeated calls
    /// overwrite only what the server sends. update_shop_new is false on the mission return path,
    /// so the shop badge is left as it was.
    /// </summary>
    IEnumerator SetParams(bool update_shop_new = false)
    {
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Event17113001.Get(), response);
      var event_17113001 = (JsonDictionary)response.result;
      if(event_17113001.ContainsKey("event_item_data")){
        m_event_item_quantity = (int)event_17113001["event_item_data"]["quantity"];
      }
      if(event_17113001.ContainsKey("is_first_access")){
        m_isFirstAccess = (bool)event_17113001["is_first_access"];
      }
      if(event_17113001.ContainsKey("is_update_shop_item")){
        m_isUpdateShopItem = (bool)event_17113001["is_update_shop_item"];
      }
      if(event_17113001.ContainsKey("mission_new_attained")){
        m_mission_new_attained = (bool)event_17113001["mission_new_attained"];
      }
      if(event_17113001.ContainsKey("first_add_item")){
        m_FirstAddItem = (JsonDictionary)event_17113001["first_add_item"];
      }
      if(event_17113001.ContainsKey("xmas_add_item")){
        m_XmasAddItem = (JsonDictionary)event_17113001["xmas_add_item"];
      }


      if(update_shop_new){
        SetShopNew();
      }
      SetExclamation();

      refreshResources();
    }
    public void refreshResources(){
      view.EventItem.text = m_event_item_quantity.ToString();
    }
    IEnumerator SavaEnterLog()
    {
      // Waits for the enter-log RPC with no response object, so its result is not read.
      yield return engine.rpc.CallWait(Event17113001.SaveEnterLog(), null);
      yield break;
    }

    /// <summary>
    /// Chains the reward popups: the first-access item, then the Xmas item, each clearing its field
    /// on close and calling this method again, and finally the how-to popup on first access.
    /// Example: with both items present and first access true, three popups appear one after
    /// another.
    /// </summary>
    void FirstAccess()
    {
      if(m_FirstAddItem != null){
        Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRIZE);
        var args = new EventItemGetPopupAction.Args(m_FirstAddItem);
        dispatcher.AddPopupAction<EventItemGetPopupAction>(args, onRemovedAction: (ActionResult r) => {
          m_FirstAddItem = null;
          FirstAccess();
          return;
        });
      }
      else if(m_XmasAddItem != null){
        Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRIZE);
        var args = new EventItemGetPopupAction.Args(m_XmasAddItem);
        dispatcher.AddPopupAction<EventItemGetPopupAction>(args, onRemovedAction: (ActionResult r) => {
          m_XmasAddItem = null;
          FirstAccess();
          return;
        });
      }
      else{
        if(m_isFirstAccess){
          HowToInit(m_isFirstAccess);
        }
      }
    }
    void SetShopNew(){
      view.ShopNew.SetActive(m_isUpdateShopItem);
    }
    void SetExclamation(){
      view.Exclamation.SetActive(m_mission_new_attained);
    }
    void SetImage(){
      view.lwf_Bg.Init();
      view.lwf_Bg_add.Init();
      setSprite("title",  view.TitleImage);
      setSprite("top",    view.TopImage);
      setSprite("quest",  view.QuestImage);
      setSprite("btn_quest",  view.QuestButtonImage);
      setSprite("trade",  view.ShopImage);
      setSprite("btn_trade",  view.ShopButtonImage);
      setSprite("btn_accept",    view.GachaButtonImage);
      setSprite("copyright",  view.CopylightImage);
      setHowtoSprite();

      setIsEventImageCache();
    }

    /// <summary>
    /// With the cache flag off, the sprite is loaded from the bundle and stored under its path;
    /// with the flag on, it is read from the cache by the same path, so both branches must build
    /// identical keys.
    /// </summary>
    void setSprite(string _imagename, UnityEngine.UI.Image _image){
      var path = ImageHelper.GetEventImagePath (m_event_id, _imagename, ImageHelper.EventImageTypes.PNG);
      Sprite sprite;
      if(Container.Get<SpriteCacheService>().getIsEventImageCache() == false){
        var service    = Container.Get<AssetLoadService>();
        sprite = service.LoadBundleAsset<Sprite>(path);
        Container.Get<SpriteCacheService>().EventImageCache(path , sprite);
      }
      else{
        sprite = Container.Get<SpriteCacheService>().getEventImageCache(path);
      }
      _image.sprite  = sprite;
    }

    /// <summary>
    /// Only caches the how-to image; nothing here displays it, and setIsEventImageCache checks that
    /// it is present.
    /// </summary>
    void setHowtoSprite(){
      if(Container.Get<SpriteCacheService>().getIsEventImageCache() == false){
        var path = ImageHelper.GetEventImagePath (m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
        var service    = Container.Get<AssetLoadService>();
        var sprite = service.LoadBundleAsset<Sprite>(path);
        Container.Get<SpriteCacheService>().EventImageCache(path , sprite);
      }
    }
    void setIsEventImageCache(){
      if(view.TitleImage != null
        && view.TopImage != null
        && view.QuestImage != null
        && view.QuestButtonImage != null
        && view.ShopImage != null
        && view.ShopButtonImage != null
        && view.GachaButtonImage != null
      ){
        var path = ImageHelper.GetEventImagePath (m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
        if(Container.Get<SpriteCacheService>().getEventImageCache(path) != null){
          Container.Get<SpriteCacheService>().setIsEventImageCache(true);
        }
      }
      else{
        Container.Get<SpriteCacheService>().setIsEventImageCache(false);
      }

    }
    void SetBgm()
    {
      // Loops the event BGM; Play keeps it running when it is already the current track.
      engine.sound.Bgm.Play (m_bgmName, once: false);
    }

    /// <summary>
    /// The header close and home buttons go straight to MyPage without the click lock.
    /// </summary>
    void SetListener(){
      view.Header.closeButton.OnClickAsObservable().Subscribe(_ => {
        dispatcher.MoveAction<MypageAction>();
      });
      view.Header.homeButton.OnClickAsObservable().Subscribe(_ => {
        dispatcher.MoveAction<MypageAction>();
      });
      view.HowToButton.onClick.AddListener(OnClickHowToButton);
      view.MissionButton.onClick.AddListener(OnClickMissionButton);
      view.GachaButton.onClick.AddListener(OnClickGachaButton);
      view.QuestButton.onClick.AddListener(OnClickQuestButton);
      view.ShopButton.onClick.AddListener(OnClickShopButton);
    }
    void OnClickHowToButton()
    {
      if (m_isButtonClick)
      {
        return;
      }
      SetIsButtonClick();
      Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);
      HowToInit(false);
    }
    /// <summary>
    /// _isFirst is true only when called from FirstAccess; the how-to button always passes false.
    /// </summary>
    void HowToInit(bool _isFirst = false)
    {
      var args = new HowToPopupAction.Args(
        isFirstAccess: _isFirst,
        _dir : m_event_id
        );
      dispatcher.AddPopupAction<HowToPopupAction>(args);
    }

    public void OnClickMissionButton()
    {
      if (m_isButtonClick)
      {
        return;
      }
      SetIsButtonClick();
      var args = new MissionAction.Args(
        missionTab: 4
      );
      // On close, the event state is fetched again without touching the shop badge.
      dispatcher.AddPopupAction<MissionAction>(
        args,
        onRemovedAction: (ActionResult r) => {
          StartCoroutine (SetParams());
          // This call uses the values from before the refetch completes; SetParams sets the
          // exclamation again once the response arrives.
          SetExclamation();
        }
      );
    }
    /// <summary>
    /// Restarts the lock timer on each accepted click.
    /// </summary>
    void SetIsButtonClick(){
      StopCoroutine (ButtonClickTimer());
      StartCoroutine (ButtonClickTimer());
    }
    /// <summary>
    /// Holds the lock for 0.05 seconds, so a second click inside that window is ignored.
    /// </summary>
    IEnumerator ButtonClickTimer()
    {
      m_isButtonClick = true;
      yield return new WaitForSeconds(0.05f);
      m_isButtonClick = false;
    }

    public void OnClickGachaButton()
    {
      if (m_isButtonClick)
      {
        return;
      }
      SetIsButtonClick();

      dispatcher.MoveAction<GachaAction>();
    }

    public void OnClickQuestButton()
    {
      if (m_isButtonClick)
      {
        return;
      }
      SetIsButtonClick();

      // Quest mode and tab are written to user settings before moving to the quest screen.
      engine.userSettings.lastQuestMode = "quest";
      engine.userSettings.currentQuestTab = "special";
      dispatcher.MoveAction<QuestAction>(new QuestAction.Args(isEventMove: true));
    }
    public void OnClickShopButton()
    {
      if (m_isButtonClick)
      {
        return;
      }
      SetIsButtonClick();
      // On close, the state is fetched again with the shop badge update, so a changed shop flag
      // shows right away.
      dispatcher.AddPopupAction<Event17113001ShopPopupAction>(
        onRemovedAction: (ActionResult r) => {
          StartCoroutine (SetParams(true));
        }
      );
    }
  }
}
