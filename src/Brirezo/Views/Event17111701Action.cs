/*
 * Runs the top screen of event 17111701. OnViewLoad works in a fixed order: it loads the event
 * image bundle only when SpriteCacheService reports no cached images, then loads the animation
 * bundle and the BGM, fetches the event state from the server, and sends an enter log. After that
 * it sets the images, plays the BGM, wires the buttons and handles the first-access popups. The
 * fetched values live in member fields and are fetched again when the mission or shop popup
 * closes. The m_isButtonClick flag makes every guarded button ignore clicks for 0.05 s after one
 * is accepted.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;
using Or.Serialization;
using UniRx;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class Event17111701Action : Core.Action<Event17111701View>
    {
        /// <summary>
        /// Used to build every event image path and passed to the How To popup.
        /// </summary>
        private const int m_event_id = 17111701;
        private const string m_bgmName = "story";
        /// <summary>
        /// True while ButtonClickTimer runs. Every guarded click handler returns early while it is
        /// set.
        /// </summary>
        private bool m_isButtonClick;

        //データ系
        private bool m_isFirstAccess;
        private bool m_isUpdateShopItem;
        private bool m_mission_new_attained;
        private int m_event_item_quantity;
        /// <summary>
        /// Reward data shown in a popup on entry. It is cleared when that popup closes.
        /// </summary>
        private JsonDictionary m_FirstAddItem;

        protected override IEnumerator OnViewLoad(Core.ViewLoadEvent eventData)
        {
            // The same cache flag later decides in setSprite whether sprites come from the bundle
            // or from the cache. The bundle is reloaded only when the cache is not marked
            // complete.
            if (!DI.Container.Get<SpriteCacheService>().getIsEventImageCache())
            {
                DI.Container.Get<SpriteCacheService>().EventImageCacheClear();
                yield return StartCoroutine(loadAssetImages());
            }
            yield return StartCoroutine(LoadAssetLwf());
            yield return StartCoroutine(LoadBgm());
            // Passing true lets the first fetch update the new-item marker of the shop.
            yield return StartCoroutine(SetParams(true));
            // The server state must be in the fields before FirstAccess reads m_FirstAddItem and
            // m_isFirstAccess.
            yield return StartCoroutine(SavaEnterLog());
            // Runs after the bundle loads above, since setSprite may load sprites from those
            // bundles.
            SetImage();
            SetBgm();
            SetListener();
            FirstAccess();

            yield break;
        }

        /// <summary>
        /// マイページアクションに遷移
        /// </summary>
        private void MoveMypage()
        {
            dispatcher.MoveAction<MypageAction>();
        }

        /// <summary>
        /// アセットの読み込み
        /// </summary>
        /// <returns></returns>
        private IEnumerator loadAssetImages()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("EventImages/17111701/");
            req.Request();
            // Polls once per frame until every queued load has finished.
            while (!req.isDone)
            {
                yield return null;
            }
        }

        private IEnumerator LoadAssetLwf()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("LwfdatasEvent/17111701/");
            req.Request();
            while (!req.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// BGMの読み込み
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadBgm()
        {
            SoundService sound = DI.Container.Get<SoundService>();
            yield return StartCoroutine(sound.loadBGMs(new[] { m_bgmName }));
            yield break;
        }

        /// <summary>
        /// APIのレスポンスからデータをセット
        /// </summary>
        /// <param name="update_shop_new"></param>
        /// <returns></returns>
        private IEnumerator SetParams(bool update_shop_new = false)
        {
            RpcService.Response response = engine.rpc.ObtainResponse();
            // Waits for the RPC to finish. The result is then read as a JSON dictionary.
            yield return engine.rpc.CallWait(Commands.Event17111701.Get(), response);

            var event_17111701 = (JsonDictionary)response.result;

            // Each field is overwritten only when its key is present. A missing key keeps the
            // value from an earlier call, since these fields persist across fetches.
            if(event_17111701.ContainsKey("event_item_data")) m_event_item_quantity = (int)event_17111701["event_item_data"]["quantity"];
            if (event_17111701.ContainsKey("is_first_access")) m_isFirstAccess = (bool)event_17111701["is_first_access"];
            if (event_17111701.ContainsKey("is_update_shop_item")) m_isUpdateShopItem = (bool)event_17111701["is_update_shop_item"];
            if (event_17111701.ContainsKey("mission_new_attained")) m_mission_new_attained = (bool)event_17111701["mission_new_attained"];

            // Once the reward popup closes and nulls this field, a later fetch without the key
            // does not bring the reward back.
            if (event_17111701.ContainsKey("first_add_item"))
            {
                m_FirstAddItem = (JsonDictionary)event_17111701["first_add_item"];
            }

            // The mission popup refetches with false and the shop popup with true, so only shop
            // visits and the first load refresh the new-item marker.
            if (update_shop_new) SetShopNew ();
            SetExclamation ();

            refreshResources();
        }

        /// <summary>
        /// 保持数値の表示を更新
        /// </summary>
        public void refreshResources()
        {
            // Shows the event item quantity from the last fetch.
            view.EventItem.text = m_event_item_quantity.ToString();
        }

        /// <summary>
        /// ログインログを送る
        /// </summary>
        /// <returns></returns>
        private IEnumerator SavaEnterLog()
        {
            // No response object is passed, so nothing from this call is read.
            yield return engine.rpc.CallWait(Brirezo.Commands.Event17111701.SaveEnterLog(), null);
            yield break;
        }

        /// <summary>
        /// 初回開始時にチュートリアルを開く
        /// </summary>
        private void FirstAccess()
        {
            //初回報酬の取得
            if (m_FirstAddItem != null)
            {
                // The reward popup takes priority over the tutorial.
                DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRIZE, true);

                var args = new EventItemGetPopupAction.Args(m_FirstAddItem);

                dispatcher.AddPopupAction<EventItemGetPopupAction>(args, null, r =>
                {
                    m_FirstAddItem = null;
                    OnItemGet();
                });

                // Returning here keeps the How To popup from opening together with the reward
                // popup. OnItemGet opens it after the reward popup closes.
                return;
            }

            if (m_isFirstAccess)
            {
                // Passes true so the How To popup is flagged as the first-access one.
                HowToInit(m_isFirstAccess);
            }
        }

        /// <summary>
        /// アイテム取得モーダルを閉じたとき　また開きます
        /// </summary>
        private void OnItemGet()
        {
            // Runs from the reward popup's close callback, so on a first access the How To popup
            // follows the reward popup.
            if (m_isFirstAccess)
            {
                HowToInit(m_isFirstAccess);
            }
        }

        /// <summary>
        /// 新規アイテム販売中のマーカー
        /// </summary>
        private void SetShopNew()
        {
            view.ShopNew.SetActive (m_isUpdateShopItem);
        }

        /// <summary>
        /// 新規ミッション受取中のマーカー
        /// </summary>
        private void SetExclamation()
        {
            view.Exclamation.SetActive (m_mission_new_attained);
        }

        /// <summary>
        /// 画像のセット
        /// </summary>
        private void SetImage()
        {
            // Both background animations are initialised before the sprites are assigned.
            view.lwf_Bg.Init();
            view.lwf_Bg_add.Init();
            setSprite("title", view.TitleImage);
            setSprite("top", view.TopImage);
            setSprite("quest", view.QuestImage);
            setSprite("btn_quest", view.QuestButtonImage);
            setSprite("trade", view.ShopImage);
            setSprite("btn_trade", view.ShopButtonImage);
            setSprite("btn_accept", view.GachaButtonImage);
            setSprite("copyright", view.CopylightImage);
            // Cache bookkeeping comes last, so the complete flag can only be set after every
            // sprite above has been cached.
            setHowtoSprite();
            setIsEventImageCache();
        }
        private void setSprite(string _imagename, UnityEngine.UI.Image _image)
        {
            // Each sprite path combines the event id and the image name. The same path is the
            // cache key.
            string pathName = ImageHelper.GetEventImagePath(m_event_id, _imagename);

            Sprite sprite = null;

            // On an uncached visit each sprite is loaded from the bundle and stored. On later
            // visits it is read back from the cache under the same path.
            if (!DI.Container.Get<SpriteCacheService>().getIsEventImageCache())
            {
                AssetLoadService asset_loader = DI.Container.Get<AssetLoadService>();
                sprite = asset_loader.LoadBundleAsset<Sprite>(pathName);
                DI.Container.Get<SpriteCacheService>().EventImageCache(pathName, sprite);
            }
            else
            {
                sprite = DI.Container.Get<SpriteCacheService>().getEventImageCache(pathName);
            }
            _image.sprite = sprite;
        }
        private void setHowtoSprite()
        {
            // Only stores the How To image in the cache. No Image on this screen receives it here.
            if (!DI.Container.Get<SpriteCacheService>().getIsEventImageCache())
            {
                string pathName = ImageHelper.GetEventImagePath(m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
                AssetLoadService asset_loader = DI.Container.Get<AssetLoadService>();
                Sprite sprite = asset_loader.LoadBundleAsset<Sprite>(pathName);
                DI.Container.Get<SpriteCacheService>().EventImageCache(pathName, sprite);
            }
        }
        private void setIsEventImageCache()
        {
            // Tests the seven Image references on the view, not their sprites. CopylightImage is
            // not part of the check.
            if (view.TitleImage != null
                && view.TopImage != null
                && view.QuestImage != null
                && view.QuestButtonImage != null
                && view.ShopImage != null
                && view.ShopButtonImage != null
                && view.GachaButtonImage != null)
            {
                string pathName = ImageHelper.GetEventImagePath(m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
                // The complete flag turns on only when the How To image is also in the cache. If
                // it is missing, the flag keeps its previous value.
                if (DI.Container.Get<SpriteCacheService>().getEventImageCache(pathName) != null)
                {
                    DI.Container.Get<SpriteCacheService>().setIsEventImageCache(true);
                }
            }
            else
            {
                // Any missing Image reference marks the cache incomplete, so the next visit
                // reloads the bundle.
                DI.Container.Get<SpriteCacheService>().setIsEventImageCache(false);
            }
        }

        /// <summary>
        /// BGMをセットする
        /// </summary>
        private void SetBgm()
        {
            engine.sound.Bgm.Play(m_bgmName);
        }
        private void SetListener()
        {
            // Close and home both return to My Page and bypass the double-click guard.
            view.Header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<MypageAction>();
            });

            view.Header.homeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<MypageAction>();
            });

            view.HowToButton.onClick.AddListener(OnClickHowToButton);
            view.MissionButton.onClick.AddListener(OnClickMissionButton);
            view.GachaButton.onClick.AddListener(OnClickGachaButton);
            view.QuestButton.onClick.AddListener(OnClickQuestButton);
            view.ShopButton.onClick.AddListener(OnClickShopButton);
        }

        /// <summary>
        /// howToボタンで表示する
        /// </summary>
        private void OnClickHowToButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            SetIsButtonClick();

            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK, true);
            // Opens the How To popup as a normal view, not as the first-access one.
            HowToInit(false);
        }

        private void HowToInit(bool _isFirst = false)
        {
            HowToPopupAction.Args param = new HowToPopupAction.Args(_isFirst, m_event_id);
            dispatcher.AddPopupAction<HowToPopupAction>(param);
        }

        /// <summary>
        /// ミッションボタンを押したら進行中のミッションを表示
        /// </summary>
        public void OnClickMissionButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            SetIsButtonClick();

            var args = new MissionAction.Args(4);
            dispatcher.AddPopupAction<MissionAction>(args, null, r =>
            {
                // Refetches after the mission popup closes without touching the shop marker.
                StartCoroutine(SetParams(false));
                // Runs with the value held before the refetch. SetParams yields on the RPC and
                // calls SetExclamation again once the response arrives.
                SetExclamation();
            });
        }

        /// <summary>
        /// ボタン連打防止
        /// </summary>
        private void SetIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            // A coroutine runs synchronously up to its first yield, so the flag is already true
            // when this call returns.
            StartCoroutine(ButtonClickTimer());
        }
        private IEnumerator ButtonClickTimer()
        {
            m_isButtonClick = true;
            // The lock window. Clicks within 0.05 s of an accepted one are ignored.
            yield return new WaitForSeconds(0.05f);
            m_isButtonClick = false;
        }

        /// <summary>
        /// ガチャボタンを押したらガチャページを表示
        /// </summary>
        public void OnClickGachaButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            SetIsButtonClick();

            dispatcher.MoveAction<GachaAction> ();
        }

        /// <summary>
        /// クエストボタンを押したらクエスト選択ページを表示
        /// </summary>
        public void OnClickQuestButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            SetIsButtonClick();

            // Stores the quest mode and tab in the user settings before moving to the quest
            // screen.
            engine.userSettings.lastQuestMode = "quest";
            engine.userSettings.currentQuestTab = "special";

            dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
        }

        /// <summary>
        /// ショップボタンを押したらショップページを表示
        /// </summary>
        public void OnClickShopButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            SetIsButtonClick();

            // The shop popup opens without args. On close, the state is refetched with true so the
            // new-item marker reflects the shop again.
            dispatcher.AddPopupAction<Event17111701ShopPopupAction>(null, null, r =>
            {
                StartCoroutine(SetParams(true));
            });
        }
    }
}
