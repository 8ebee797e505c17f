/*
 * Runs a one-off talk popup. On load it shows a character's full image and a background, then
 * plays the messages under the "talk" key of the arguments in a text animator, one page at a time.
 * A debounced click either skips the running text or moves to the next page. After the last page
 * the popup hides its window and removes itself with a Result. Init must run before TalkInit,
 * because Init registers the click handler and sets the background, while TalkInit loads the pages
 * and starts page 0; Reset clears the counters and flags that all these methods share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Or;
using Or.Serialization;
using Brirezo.Helpers;
using UnityEngine.Events;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class Event17083101TalkPopupAction : Action<Event17083101TalkPopupView>
    {
        /// <summary> イベントのID </summary>
        private int m_event_id = 17083101;

        /// <summary>
        /// Set from the view-load arguments before anything else runs; Init, ChangeWindowName and
        /// the image load all read it, so it must be set before they are called.
        /// </summary>
        private Args m_args;

        /// <summary> テキスト再生完了時に一度だけ呼ばれるコールバック </summary>
        private System.Action m_onCompletePlayText;

        /// <summary> 会話の内容 </summary>
        private JsonDictionary[] TalkDict;

        /// <summary> 読み込んだページ数 </summary>
        private int TalkPages;

        /// <summary> 現在のメッセージインデックス </summary>
        private int NowTalkPage;

        /// <summary> 現在再生中のメッセージインデックス </summary>
        private int PlayingPage;
        
        /// <summary> iOSかどうか </summary>
        public bool m_isIOS;

        /// <summary>
        /// True only when the arguments contain a "talk" key; OnClick and NextPage move between
        /// pages only while it is set.
        /// </summary>
        private bool isRivalTalk;

        /// <summary>
        /// Stays false until TalkInit finishes, so clicks that arrive before page 0 has started are
        /// ignored.
        /// </summary>
        private bool isTalkInit;

        /// <summary>
        /// Set by BTResetInit and cleared about 0.3 seconds later by BTReset, so any click inside
        /// that window is dropped.
        /// </summary>
        private bool isClickBT;
        
        /// <summary>
        /// OnClick, NextPage, PlayText, SetRivalMessageItem and TalkFinish check this first and
        /// return early while it is set.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Viewの読み込みが完了した時にコールされる。
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The "as" cast yields null when the arguments are of another type.
            m_args = eventData.args as Args;

            // フルカットイン読み込み
            var loader = DI.Container.Get<AssetLoadService>();
            // The card ID comes from talks["card_data"]["card_id"], the same entry that
            // ChangeWindowName reads for the name labels.
            view.CharaFullImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaFullPath((int)m_args.talks["card_data"]["card_id"]));
            
            // The image is turned fully opaque white only when the sprite has loaded.
            if (view.CharaFullImage.sprite != null)
            {
                view.CharaFullImage.color = new Color(1f, 1f, 1f, 1f);
            }

            //ポップアップ初期化
            Init();
            
            // TalkInit calls Reset again, then turns on the click area and starts page 0.
            TalkInit(m_args.talks);
            yield break;
        }

        void OnComplete()
        {
            // The normal end and Closing both report talkEnded as true.
            RemoveSelf(new Result(true));
        }

        /// <summary>
        /// Its only caller passes no argument, so m_isIOS is set to false here.
        /// </summary>
        void Init(bool _isIOS = false)
        {
            m_isIOS = _isIOS;

            view.m_clickableArea.onClick.AddListener(OnClick);
            
            view.Bg.selectedKey = m_args.bgName;

            Reset();
        }

        /// <summary>
        /// リセットをかける
        /// </summary>
        void Reset()
        {
            view.m_textAnimator.Clear();

            // The click area and the message window are hidden here; TalkInit shows them again.
            view.m_clickableArea.gameObject.SetActive(false);

            MessageWindowActive(false);

            // NextPage compares NowTalkPage and PlayingPage, so both go back to zero together with
            // the page count.
            TalkPages = 0;
            NowTalkPage = 0;
            PlayingPage = 0;

            TalkDict = null;

            isRivalTalk = false;
            isTalkInit = false;
            
            isClosing = false;
        }

        /// <summary>
        /// 会話の初期化
        /// </summary>
        /// <param name="_talks"></param>
        void TalkInit(JsonDictionary _talks = null)
        {
            Reset();

            view.m_clickableArea.gameObject.SetActive(true);

            if (_talks != null)
            {

                // キャラクターからの発言
                JsonCollection memoryParam = null;

                // Without a "talk" key, TalkDict stays null and isRivalTalk stays false, so no
                // page plays and clicks never reach NextPage.
                if (_talks.ContainsKey("talk"))
                {

                    // A "talk" entry that is present but null leaves memoryParam null and TalkDict
                    // unset, so no page is played below.
                    memoryParam = (JsonCollection)_talks["talk"];

                    isRivalTalk = true;
                }

                if (memoryParam != null)
                {
                    List<JsonDictionary> temp = new List<JsonDictionary>();
                    // Each element is cast to JsonDictionary, and their original order is kept.
                    temp = memoryParam.Select(a => (JsonDictionary)a).ToList();
                    // The array is sized to the element count and filled in order, so TalkPages
                    // ends up equal to temp.Count; three messages give pages 0 to 2 and TalkPages
                    // 3.
                    TalkDict = new JsonDictionary[temp.Count];

                    foreach (JsonDictionary childrenInfo in temp)
                    {

                        TalkDict[TalkPages] = childrenInfo;

                        TalkPages++;
                    }
                }

            }
            
            // The window is shown even when no pages were loaded.
            MessageWindowActive(true);

            // Page 0 plays straight away when messages were loaded.
            if (TalkPages > 0)
                PlayText((string)TalkDict[0]["message"]);
            
            isTalkInit = true;
        }

        /// <summary>
        /// メッセージウィンドウの表示・非表示
        /// </summary>
        /// <param name="_isActive"></param>
        void MessageWindowActive(bool _isActive)
        {
            view.MessageWindowRoot.SetActive(_isActive);
            if (_isActive)
            {
                // The window arrow is re-initialised every time the window is shown.
                view.WindowArrow.Init(true);
            }

        }

        /// <summary>
        /// クリックしたらメッセージを送る
        /// </summary>
        void OnClick()
        {

            if (isClosing)
                return;

            if (!isTalkInit)
                return;

            // BTResetInit runs first, so a click uses up the 0.3-second debounce even when
            // isRivalTalk is false.
            if (BTResetInit() && isRivalTalk)
            {
                // While a one-shot callback passed to PlayText is pending, clicks do nothing.
                if (m_onCompletePlayText != null)
                    return;

                // A click during playback only jumps to the full text, and the next click
                // advances. With three pages, page 0 starts in TalkInit, and a click after page 2
                // has finished moves NowTalkPage to 3, which ends the talk.
                if (view.m_textAnimator.isPlay)
                {

                    view.m_textAnimator.Skip(() => {});
                    return;
                }

                InvokeCompletePlayText();
                NextPage();
            }

        }

        /// <summary>
        /// ダブルクリック防止用
        /// </summary>
        /// <returns></returns>
        bool BTResetInit()
        {
            // Only the first click in a window gets through; later clicks return false until
            // BTResetFinalize clears the flag.
            if (!isClickBT)
            {
                isClickBT = true;
                // StopCoroutine with the same name stops any running BTReset timer, so a new one
                // never runs beside an old one.
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// ダブルクリック防止用のリセットをかける
        /// </summary>
        /// <returns></returns>
        IEnumerator BTReset()
        {
            float timer = 0.0f;
            bool isTimer = true;
            while (isTimer)
            {
                // Frame time is added up until it reaches 0.3 seconds; at 60 fps that is about 18
                // frames, and the loop yields one more frame before finalising.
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
        
        void BTResetFinalize()
        {
            StopCoroutine("BTReset");
            isClickBT = false;
        }

        /// <summary>
        /// メッセージのページを送る
        /// </summary>
        void NextPage()
        {
            if (isClosing)
                return;

            if (isRivalTalk)
            {
                // キャラの発言
                NowTalkPage++;
                // NowTalkPage goes up before the bounds check, so going past the last page makes
                // it equal TalkPages and ends the talk instead of indexing TalkDict; with
                // TalkPages 3, the value 2 becomes 3 and the talk finishes.
                if (NowTalkPage >= TalkPages)
                {
                    // 会話終了
                    TalkFinish();
                    return;
                }
                else
                {
                    // PlayText copies NowTalkPage into PlayingPage, so this check stops the same
                    // page from being started twice.
                    if (PlayingPage != NowTalkPage)
                    {
                        PlayText((string)TalkDict[NowTalkPage]["message"]);
                    }
                }
            }

        }

        /// <summary>
        /// メッセージの送り
        /// </summary>
        /// <param name="text"></param>
        /// <param name="callbackOnce"></param>
        public void PlayText(string text, System.Action callbackOnce = null)
        {
            if (isClosing)
                return;

            // Records which page is on screen, for the comparison in NextPage.
            PlayingPage = NowTalkPage;

            // The name labels are refreshed before every page.
            SetRivalMessageItem();

            // Replaces any earlier callback without calling it.
            m_onCompletePlayText = callbackOnce;
            // The animator's own completion callback is empty; m_onCompletePlayText runs only
            // through InvokeCompletePlayText.
            view.m_textAnimator.Play(text, () => {});
        }

        /// <summary>
        /// デリゲートの削除と実行
        /// </summary>
        void InvokeCompletePlayText()
        {
            if (m_onCompletePlayText != null)
            {
                m_onCompletePlayText();
                m_onCompletePlayText = null;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        void TalkFinish()
        {
            if (isClosing)
                return;

            // Input and the window are hidden before OnComplete removes the popup.
            view.m_clickableArea.gameObject.SetActive(false);
            MessageWindowActive(false);
            
            OnComplete();
        }

        /// <summary>
        /// 通常のキャラメッセージウィンドウをセットするやつ
        /// </summary>
        void SetRivalMessageItem()
        {
            if (isClosing)
                return;

            ChangeWindowName();
        }

        /// <summary>
        /// キャラの名前を変える
        /// </summary>
        void ChangeWindowName()
        {

            // The name and honour name come from the same card_data entry as the full image.
            view.WindowName.text = (string)m_args.talks["card_data"]["card_name"];
            view.WindowHonerName.text = (string)m_args.talks["card_data"]["honor_name"];
        }

        /// <summary>
        /// ポップアップが消された時の処理
        /// </summary>
        public void Closing()
        {
            // The flag is set before the click area is hidden and the state is reset; the popup
            // then removes itself with the same Result as a finished talk.
            isClosing = true;
            view.m_clickableArea.gameObject.SetActive(false);
            
            Reset();
            OnComplete();
        }
        
        /// <summary>
        /// talks must hold a "card_data" dictionary with card_id, card_name and honor_name, and may
        /// hold a "talk" collection of dictionaries, each with a "message" string; bgName is the
        /// key given to the background ImageSelector.
        /// </summary>
        public class Args : ActionArgs
        {
            public JsonDictionary talks;
            public string bgName;
           
            public Args(JsonDictionary _talks, string _bgName)
            {
                talks = _talks;
                bgName = _bgName;
            }
        }

        /// <summary>
        /// This action sets talkEnded to true on both of its exit paths.
        /// </summary>
        public class Result : ActionResult
        {
            public bool talkEnded;

            public Result(bool _talkEnded)
            {
                talkEnded = _talkEnded;
            }
        }
    }
}
