/*
 * Builds the event's top screen. It preloads event images and LWF bundles, fetches event data over
 * RPC, and sets the background, countdown, illustration, vote-button state and background effects
 * from that data. If the server's is_birth_day flag is set, it runs the birthday popup, whose
 * completion leads to a present popup and then the talk popup. Otherwise it shows the talk popup
 * at once when message data exists. Button handlers are registered last and share one debounce
 * flag, set in BTResetInit and cleared by the BTReset coroutine, so only one press is handled per
 * short window.
 */
using System.Collections;
using UniRx;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Helpers;
using Or.Serialization;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// OnViewLoad drives the whole setup; the other members are helpers it calls or button
    /// callbacks.
    /// </summary>
    public class Event17083101Action : Action<Event17083101View>
    {
        /// <summary>
        /// Payload from Event17083101.Get, kept so the birthday completion handler can read
        /// message_data and bg_img_name later.
        /// </summary>
        JsonDictionary m_event_data;
        /// <summary>
        /// Debounce flag shared by all five button handlers; it stays true from an accepted press
        /// until BTReset finishes about 0.3 s later.
        /// </summary>
        private bool isClickBT = false;

        // イベントID
        private int m_event_id = 17083101;

        /// <summary>
        /// Steps run strictly in order: images (only when the cache flag is unset), then LWF
        /// bundles, then the Get call, then the enter-log call. Every image and LWF load below
        /// therefore happens after its bundle has loaded and the data has arrived.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {

            // 画像読み込み
            if (Container.Get<SpriteCacheService>().getIsEventImageCache() == false)
            {
                // 一旦クリア
                Container.Get<SpriteCacheService>().EventImageCacheClear();
                // キャッシュフラグが無い場合、事前ロード
                yield return StartCoroutine(loadAssetImages());
            }

            // 事前ロード
            yield return StartCoroutine(LoadAssetLwf());

            // データ
            var response = engine.rpc.ObtainResponse();
            // 通信処理
            yield return engine.rpc.CallWait(Event17083101.Get(), response);
            // データ保存
            yield return engine.rpc.CallWait(Event17083101.SaveEnterLog(), null);

            // The lines below read bg_img_name, count, vote_type and is_birth_day from this
            // dictionary by direct cast; only message_data is tested with ContainsKey first.
            m_event_data = (JsonDictionary)response.result;

            // 背景画像
            SetImage((string)m_event_data["bg_img_name"]);
            // カウントダウン演出設定
            SetCountDown((int)m_event_data["count"]);
            // コメント機能用イラスト
            SetRakugaki((int)m_event_data["count"]);
            // 背景演出
            SetBgEffect((string)m_event_data["bg_img_name"]);
            // ボタンのステータスに応じて、切り替えるオブジェクト
            SetVoteButton((int)m_event_data["vote_type"]);

            // 動画用キャラのロード
            JsonDictionary talks = null;
            if (m_event_data.ContainsKey("message_data"))
            {
                talks = (JsonDictionary)m_event_data["message_data"];
                // Loads the full image of the card under message_data.card_data.card_id before
                // either popup path can show it.
                yield return StartCoroutine(loadAssetChara((int)talks["card_data"]["card_id"]));
            }

            // 演出
            if ((bool)m_event_data["is_birth_day"])
            {
                // 誕生日ポップアップ
                yield return StartCoroutine(loadSounds());
                // The track is loaded first so the popup can play it at frame 74 of its start
                // clip. In this branch the talk popup waits until the present popup closes.
                SetBirthDay();
            }
            else if (talks != null)
            {
                // 通常ポップアップ
                SetMessage(talks, (string)m_event_data["bg_img_name"]);
            }
            engine.sound.Bgm.Play("maintheme", false, 0, 0);

            // Subscribed only after all loading and popup setup, so a click made while the
            // coroutine is still waiting has no handler.
            SetListener();
        }

        private IEnumerator loadAssetImages()
        {
            // Loads the index, then queues the event image bundle folder. Request starts the load,
            // and the loop yields one frame at a time until isDone.
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("EventImages/17083101/");
            req.Request();
            while (!req.isDone) yield return null;
        }

        /// <summary>
        /// Same pattern as loadAssetImages for the LWF data folder, but it runs on every view load
        /// whatever the image cache flag says.
        /// </summary>
        private IEnumerator LoadAssetLwf()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("LwfdatasEvent/17083101/");
            req.Request();
            while (!req.isDone) yield return null;
        }

        // アセットのロード
        private IEnumerator loadAssetChara(int cardID)
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            // The callback discards the sprite; only completion of the load matters here.
            req.LoadBundleAssetAsync<Sprite>(ImageHelper.GetCharaFullPath(cardID), (path, spr) => { });
            req.Request();
            while (!req.isDone) yield return null;
        }

        IEnumerator loadSounds()
        {
            var sound = Container.Get<SoundService>();
            yield return StartCoroutine(sound.loadBGMs(new string[] { "BrirezoGirls_OP_Mix_Inst" }));
        }

        // 画像のセット
        private void SetImage(string bgName)
        {
            // Selects the background by the server's bg_img_name; SetBgEffect uses the same key.
            view.bg.selectedKey = bgName; // 背景

            // event/17083101/bgimgPath 配下
            LoadImage("title"           , view.titleImage);        // タイトルロゴ
            LoadImage("btn_vote_off"    , view.voteImage);         // 投票ボタン
            LoadImage("btn_quest_off"   , view.questImage);        // クエストボタン
            LoadImage("update"          , view.updateImage);       // アップデートボタン
            LoadImage("btn_vote_ranking", view.rankingImage);      // ランキングボタン
            LoadImage("btn_vote_disabled", view.voteDisableImage); // 投票不可ボタン
        }

        private void LoadImage(string _imagename, UnityEngine.UI.Image _image)
        {
            // Builds the path from the event id, an image name such as "title", and the PNG type.
            string path = ImageHelper.GetEventImagePath(m_event_id, _imagename, ImageHelper.EventImageTypes.PNG);
            Sprite spr = null;
            // When the cache flag is unset, the sprite is read synchronously from the loaded
            // bundle and stored under its path; otherwise the cached sprite for that path is used.
            if (Container.Get<SpriteCacheService>().getIsEventImageCache() == false)
            {
                // キャッシュが存在しなければ
                var loader = Container.Get<AssetLoadService>();
                spr = loader.LoadBundleAsset<Sprite>(path);
                // キャッシュ
                Container.Get<SpriteCacheService>().EventImageCache(path, spr);
            }
            else
            {
                // キャッシュがあれば OK
                spr = Container.Get<SpriteCacheService>().getEventImageCache(path);
            }
            _image.sprite = spr;
        }

        private void SetBgEffect(string bgName)
        {
            // Only these two background keys get an animated overlay, and any other key leaves
            // lwf_Bg and lwf_BgEffect unloaded. The second key also adds a light clip on its own
            // player.
            switch (bgName)
            {
                case "3rd_anniversary_03":
                    view.lwf_Bg.Load("LwfdatasEvent/17083101/3rd_anniversary_top_move_sp.lwfdata/3rd_anniversary_top_move_sp");
                    view.lwf_Bg.AttachMovie("move_level3", null);
                    break;

                case "3rd_anniversary_04":
                    view.lwf_Bg.Load("LwfdatasEvent/17083101/3rd_anniversary_top_move_sp.lwfdata/3rd_anniversary_top_move_sp");
                    view.lwf_Bg.AttachMovie("move_level4", null);
                    view.lwf_BgEffect.Load("LwfdatasEvent/17083101/3rd_anniversary_top_move_sp.lwfdata/3rd_anniversary_top_move_sp");
                    view.lwf_BgEffect.AttachMovie("move_level4_light", null);
                    break;
            }
        }

        // カウントダウンLWFセット(cnt18まで演出できてる)
        private void SetCountDown(int count)
        {
            // Turns the progress count into the number still remaining. Count 15 gives 3 and
            // attaches countdown_03, because the 00 format pads to two digits. A count of 18 or
            // more gives zero or less, and no countdown is shown.
            count = 18 - count;

            if (count <= 0)
                return;

            view.lwf_CountDown.Load("LwfdatasEvent/17083101/3rd_anniversary_top_countdown_sp.lwfdata/3rd_anniversary_top_countdown_sp");
            view.lwf_CountDown.AttachMovie($"countdown_{count:00}", null);
        }

        private void SetRakugaki(int count)
        {
            string animation_name = null;

            // Thresholds descend and the first match wins: count 21 fails 37, 25 and 24 and takes
            // the 20 branch. Each band ends where the next higher one begins, so the 24, 17 and 7
            // branches each match one value only. A count below 2 leaves animation_name null, and
            // nothing is loaded.
            if (count >= 37)
                animation_name = "rakugaki_luka";
            else if (count >= 25)
                animation_name = "rakugaki_toka";
            else if (count >= 24)
                animation_name = "rakugaki_tina";
            else if (count >= 20)
                animation_name = "rakugaki_kirino";
            else if (count >= 18)
                animation_name = "rakugaki_monique";
            else if (count >= 17)
                animation_name = "rakugaki_teresia";
            else if (count >= 14)
                animation_name = "rakugaki_anna";
            else if (count >= 12)
                animation_name = "rakugaki_marica";
            else if (count >= 10)
                animation_name = "rakugaki_romana";
            else if (count >= 8)
                animation_name = "rakugaki_ann";
            else if (count >= 7)
                animation_name = "rakugaki_hilda";
            else if (count >= 4)
                animation_name = "rakugaki_azamino";
            else if (count >= 2)
                animation_name = "rakugaki_loviisa";

            if (animation_name != null)
            {
                view.lwf_Rakugaki.Load("LwfdatasEvent/17083101/3rd_anniversary_top_countdown_sp.lwfdata/3rd_anniversary_top_countdown_sp");
                view.lwf_Rakugaki.AttachMovie(animation_name, null);
            }
        }

        // 投票ボタンのステータス
        // 0: 投票ボタン 1: 投票不可 2: ランキングボタン
        private void SetVoteButton(int vote_type)
        {
            // Only activates one object. A value outside 0 to 2 activates none, and nothing here
            // deactivates the others.
            switch (vote_type)
            {
                case 0:
                    view.voteButton.gameObject.SetActive(true);
                    break;
                case 1:
                    view.voteDisableImage.gameObject.SetActive(true);
                    break;
                case 2:
                    view.rankingButton.gameObject.SetActive(true);
                    break;
            }
        }

        // 誕生日ポップアップ
        private void SetBirthDay()
        {
            // The main UI is hidden while the popup plays and restored in
            // OnClearPopupEffectComplete.
            view.mainUI.gameObject.SetActive(false);
            // Subscribed before ClearPopupInit, so the handler is in place by the time
            // CompleteEvent can be raised.
            view.birthdayPopup.CompleteEvent += OnClearPopupEffectComplete;
            // The popup's iOS background clip is chosen when the configured platform is APPSTORE.
            view.birthdayPopup.ClearPopupInit(engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE);
        }

        // 誕生日ポップアップ演出終了後
        private void OnClearPopupEffectComplete(System.Action _act)
        {
            // Runs after the player taps once the birthday text has finished; the _act argument is
            // not used.
            view.birthdayPopup.popupDelete();
            view.birthdayPopup.ScreenDelete();

            view.mainUI.gameObject.SetActive(true);
            var response = engine.rpc.ObtainResponse();
            // 事前アイテム入手
            engine.rpc.Call(Event17083101.GetSpecialPresent(), (result) =>
            {
                // Built with an empty card name, so the present popup sets no title text, and with
                // isBirthDay true, which turns its title object on.
                var result_item = new Event17083101ItemGetAction.Args((JsonDictionary)result, string.Empty, true);
                dispatcher.AddPopupAction<Event17083101ItemGetAction>
                    (result_item, null, (r) =>
                    {
                        // コールバック
                        if (m_event_data.ContainsKey("message_data"))
                        {
                            // The talk popup opens only from the present popup's callback, so in
                            // the birthday case the two do not overlap.
                            SetMessage((JsonDictionary)m_event_data["message_data"], (string)m_event_data["bg_img_name"]);
                        }
                    });
            });
        }

        // ポップアップセット
        private void SetMessage(JsonDictionary messageData, string bgName)
        {
            Event17083101TalkPopupAction.Args args = new Event17083101TalkPopupAction.Args(messageData, bgName);
            // r is the talk popup's result. When it is null nothing more happens; otherwise
            // MessageFinish is called and its result is shown in an item popup titled with the
            // card's name.
            dispatcher.AddPopupAction<Event17083101TalkPopupAction>(args, null, (r) =>
            {
                // コールバック
                if (r != null)
                {
                    // 通信定義
                    var response = engine.rpc.ObtainResponse();
                    // 通信処理
                    engine.rpc.Call(Event17083101.MessageFinish(), (result) =>
                    {
                        // アイテム入手
                        var result_item = new Event17083101ItemGetAction.Args((JsonDictionary)result, (string)messageData["card_data"]["card_name"], false);
                        dispatcher.AddPopupAction<Event17083101ItemGetAction>(result_item);
                    });
                }
            });
        }

        // Listener登録
        private void SetListener()
        {
            // Each subscription sends a click to its handler, and every handler first has to pass
            // the BTResetInit debounce.
            view.voteButton.OnClickAsObservable().Subscribe(_ => OnClickVoteButton());
            view.rankingButton.OnClickAsObservable().Subscribe(_ => OnClickRankingButton());
            view.questButton.OnClickAsObservable().Subscribe(_ => OnClickQuestButton());
            view.detailButton.OnClickAsObservable().Subscribe(_ => OnClickDetailButton());
            view.header.homeButton.OnClickAsObservable().Subscribe(_ => OnClickHomeButton());
        }

        // Webview開く
        private void OnClickVoteButton()
        {
            if (!BTResetInit())
                return;

            string url;
            // The vote page URL carries the user id and session id as query parameters and opens
            // in the in-app web view, while the ranking page opens in the system browser.
            url = GetWebViewUrl(string.Format("/vote?user_id={0}&session_id={1}", engine.user.userId, engine.user.sessionId));
            Container.Get<WebViewService>().Open(url);
        }

        // みんなの投票結果へ
        private void OnClickRankingButton()
        {
            if (!BTResetInit())
                return;

            Application.OpenURL("http://info.game.example/news/vote_3rd_ranking");
        }

        private string GetWebViewUrl(string endpoint)
        {
            // Joins the app URI, the platform path, the web view path and the endpoint with
            // PathHelper.Combine.
            return PathHelper.Combine(
                engine.config.general.APP_URI,
                engine.config.general.SERVICE_PLATFORM_PATH,
                engine.config.general.WEBVIEW_PATH,
                endpoint
            );
        }

        // イベントクエストへのリンク
        private void OnClickQuestButton()
        {
            if (!BTResetInit())
                return;

            // Quest mode and tab are stored in user settings before the move to QuestAction.
            engine.userSettings.lastQuestMode = "quest";
            engine.userSettings.currentQuestTab = "special";
            dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
        }

        // 詳細へ
        private void OnClickDetailButton()
        {
            if (!BTResetInit())
                return;

            dispatcher.AddPopupAction<Event17083101DetailAction>();
        }

        private void OnClickHomeButton()
        {
            if (!BTResetInit())
                return;

            dispatcher.MoveAction<MypageAction>();
        }

        private bool BTResetInit()
        {
            // Returns true for the first press and starts the reset timer. Any press while the
            // flag is set returns false, and the handler exits.
            if (!isClickBT)
            {
                isClickBT = true;
                // Stop and start use the string form, which matches coroutines started by name.
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                return true;
            }
            else
            {
                return false;
            }
        }

        private IEnumerator BTReset()
        {

            // Adds each frame's deltaTime until 0.3 s have passed, which is about 18 frames at 60
            // fps (18 × 0.0167 ≈ 0.3). BTResetFinalize then clears the flag.
            float timer = 0.0f;
            bool isTimer = true;
            while (isTimer)
            {

                timer += Time.deltaTime;
                if (timer >= 0.3f)
                {
                    timer = 0.0f;
                    isTimer = false;
                }
                yield return null;
                }

                BTResetFinalize();
        }

        // 終了
        private void BTResetFinalize()
        {
            StopCoroutine("BTReset");
            isClickBT = false;
        }
    }
}
