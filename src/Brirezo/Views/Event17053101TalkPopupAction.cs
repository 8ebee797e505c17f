/*
 * Runs a paged character conversation popup. OnViewLoad reads the Args, loads the full-body sprite
 * for cardid, hooks the tap area and clears state. TalkInit then copies the "talk" array into
 * TalkDict and plays page 0. Each tap, debounced for 0.3 s, either skips the typing animation or
 * moves to the next page. After the last page, TalkFinish hides the window and removes the action
 * with Result(true). Each page's icon, name and honor text are read from that page's dictionary,
 * and isClosing stops most steps once closing begins.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Or.DI;
using Or.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;


namespace Brirezo.Views
{
	public class Event17053101TalkPopupAction : Brirezo.Core.Action<Event17053101TalkPopupView>
	{
		// 会話相手のデータ.
		public class Args : ActionArgs
		{
            public JsonDictionary talks;
            /// <summary>
            /// This ID only picks the full-body sprite. Each page's icon uses the page's own
            /// card_id.
            /// </summary>
            public int cardid;

			public Args(JsonDictionary _talks, int _cardid)
            {
                talks = _talks;
                cardid = _cardid;
            }
		}

		// 閉じ処理が完了した際に返されるデータ.
        public class Result : ActionResult
        {
            public bool talkEnded; //会話終了に達したか.
            public Result(bool _talkEnded)
            {
                talkEnded = _talkEnded;
            }
        }

        private Args m_args;

        /// <summary>
        /// This is set from PlayText's callbackOnce. The PlayText calls here pass none, so it stays
        /// null and taps are not held back.
        /// </summary>
        private System.Action m_onCompletePlayText;

        /// <summary>
        /// These are the pages of the talk. TalkPages is the count, NowTalkPage is the page being
        /// read, and PlayingPage is the last page sent to the animator.
        /// </summary>
        private JsonDictionary[] TalkDict;
        private int TalkPages = 0;
        private int NowTalkPage = 0;
        private int PlayingPage = 0;

        // タップ単位
        public bool m_isIOS;


        /// <summary>
        /// This is true only when the data has a "talk" key. Without it, taps never advance or
        /// close the talk.
        /// </summary>
        private bool isRivalTalk = false;   //通常の相手キャラ会話表示か.
        private bool isTalkInit = false;
        private bool isClickBT = false;    //連続クリックをチェック向けフラグ変数.
        private bool isClosing = false;    //閉じ最中の状態.


        Sprite[] m_iconSprites;
        Sprite[] m_damaged_iconSprites; //被弾状態アイコンスプライト.

        // 最初のサブビュー生成時に呼び出される
        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // アクション引数をアサイン
            m_args = (eventData.args as Args);

            // スプライトアセットマネージャー取得.
            AssetLoadService loader = Container.Get<AssetLoadService>();

            // キャラクター立ち絵登録.
            view.CharaFullImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaFullPath(m_args.cardid));

            // Init is called only here, so the tap listener is added once per action.
            Init(false);
            TalkInit(m_args.talks);
            yield break;
        }

        /// <summary>
        /// 閉じ処理を行うように親に通知
        /// </summary>
        private void OnComplete()
        {
            this.RemoveSelf(new Event17053101TalkPopupAction.Result(true));
        }

        #region PlayMethod

        private void Init(bool _isIOS = false)
        {
            m_isIOS = _isIOS;

            view.m_clickableArea.onClick.AddListener(OnClick);

            Reset();

        }

        private void Reset()
        {
            view.m_textAnimator.Clear();
            view.m_clickableArea.gameObject.SetActive(false);
            MessageWindowActive(false);

            TalkPages = 0;
            NowTalkPage = 0;
            PlayingPage = 0;
            TalkDict = null;

            isRivalTalk = false;  //通常の相手キャラ会話表示か.
            isTalkInit = false;
            isClosing = false;

        }

        private void TalkInit(JsonDictionary _talks = null)
        {
            Reset();
            // Reset hides the tap area, so it has to be shown again after each reset.
            view.m_clickableArea.gameObject.SetActive(true);

            if (_talks != null)
            {

                // 会話内容取得.
                JsonCollection talks = null;
                if (_talks.ContainsKey("talk"))
                {
                    talks = (JsonCollection)_talks["talk"];
                    isRivalTalk = true;
                }

                if (talks != null)
                {

                    // 会話内容リスト化.
                    List<JsonDictionary> talkList = new List<JsonDictionary>();
                    // Each talk entry is cast to JsonDictionary.
                    talkList = talks.Select(a => (JsonDictionary)a).ToList();

                    // 会話内容格納配列作成.
                    TalkDict = new JsonDictionary[talkList.Count];
                    // 会話取得.
                    foreach (var talk in talkList)
                    {
                        // TalkPages doubles as the fill index and ends equal to the number of
                        // pages.
                        TalkDict[TalkPages] = talk;
                        TalkPages++;
                    }
                }
            }


            // With an empty "talk" list the window stays hidden, but the first tap still closes
            // the talk, because NextPage finds 1 >= 0.
            if (TalkPages > 0)
            {
                MessageWindowActive(true);

                PlayText((string)TalkDict[0]["message"]);
            }

            isTalkInit = true;
        }

        private void MessageWindowActive(bool _isActive)
        {
            view.MessageWindowRoot.SetActive(_isActive);
            if (_isActive)
            {
                view.WindowArrow.Init(true);
            }
        }

        private void OnClick()
        {
            if (isClosing)
            {
                return;
            }

            if (!isTalkInit)
            {
                return;
            }

            // BTResetInit runs before the isRivalTalk check, so every accepted tap starts the 0.3
            // s lockout. For example, a second tap 0.1 s later is dropped.
            if (BTResetInit() && isRivalTalk)
            {
                if (m_onCompletePlayText == null)
                {
                    // The first tap during typing only completes the text. A later tap, once
                    // typing has stopped, turns the page.
                    if (view.m_textAnimator.isPlay)
                    {
                        view.m_textAnimator.Skip(() => { });
                    }
                    else
                    {
                        // Any pending callback runs before the page changes, because PlayText
                        // replaces it.
                        InvokeCompletePlayText();

                        NextPage();
                    }
                }
            }
        }

        /// <summary>
        /// BT連打防止用処理開始.
        /// </summary>
        /// <returns></returns>
        private bool BTResetInit()
        {
            if (!isClickBT)
            {
                isClickBT = true;
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                return true;
            }

            return false;
        }

        /// <summary>
        /// BT連打防止タイマー起動.
        /// </summary>
        /// <returns></returns>
        private IEnumerator BTReset()
        {
            float timer = 0.0f;
            bool isTimer = true;
            while (isTimer)
            {
                timer += Time.deltaTime;
                // The lockout ends once the summed frame time reaches 0.3 s, which may be one
                // frame past it.
                if (timer >= 0.3f)
                {
                    timer = 0.0f;
                    isTimer = false;
                }
                yield return null;
            }

            BTResetFinalize();
        }

        /// <summary>
        /// BT連打防止用処理終了処理.
        /// </summary>
        private void BTResetFinalize()
        {
            StopCoroutine("BTReset");
            isClickBT = false;
        }

        #region NextPageMethod

        /// <summary>
        /// 次の会話へ.
        /// </summary>
        /// <returns></returns>
        private void NextPage()
        {
            if (isClosing)
            {
                return;
            }

            if (isRivalTalk)
            {
                NowTalkPage++;

                // 最後のページまでめくったら終了.
                if (NowTalkPage >= TalkPages)
                {
                    TalkFinish();
                }
                else
                {
                    // This keeps a page that is already playing from starting again.
                    if (PlayingPage != NowTalkPage)
                    {
                        PlayText((string)TalkDict[NowTalkPage]["message"]);
                    }
                }
            }
        }
        #endregion

        #region CommonMethod

        /// <summary>
        /// 会話メッセージ再生.
        /// </summary>
        /// <param name="text">テキスト.</param>
        /// <param name="callbackOnce">表示完了時コールバック.</param>
        public void PlayText(string text, System.Action callbackOnce = null)
        {
            if (isClosing)
            {
                return;
            }

            // PlayingPage is recorded before the icon and name are set. Both of those read
            // TalkDict[NowTalkPage], so the text and the speaker always come from the same page.
            PlayingPage = NowTalkPage;

            // ! キャラの色を変えシュートと名前変更.
            SetRivalMessageItem();

            // 表示完了時コールバック登録.
            m_onCompletePlayText = callbackOnce;

            // 会話再生開始.
            view.m_textAnimator.Play(text, () => { });
        }

        private void InvokeCompletePlayText()
		{
			if (m_onCompletePlayText != null)
			{
				m_onCompletePlayText();
				m_onCompletePlayText = null;
			}
		}

        /// <summary>
        /// 会話シーンを終了する.
        /// </summary>
        private void TalkFinish()
        {
            if (isClosing)
            {
                return;
            }

            view.m_clickableArea.gameObject.SetActive(false);
            MessageWindowActive(false);

            OnComplete();
        }

        /// <summary>
        /// キャラの色を変えシュートと名前変更.
        /// </summary>
        private void SetRivalMessageItem()
        {
            if (isClosing)
            {
                return;
            }

            //メッセージウィンドウ設定.
            ChangeWindowIcon();

            //ウィンドウのキャラ名を変更.
            ChangeWindowName();

        }

        /// <summary>
        /// メッセージウィンドウのアイコンを更新.
        /// </summary>
        private void ChangeWindowIcon()
        {
            if (isClosing)
            {
                return;
            }

            // スプライトアセットマネージャー取得.
            AssetLoadService loader = Container.Get<AssetLoadService>();

            // This variant name is passed to the icon path helper together with the page's
            // card_id.
            var normal = @"normal";

            // アイコン.
            view.WindowIconImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath((int)TalkDict[NowTalkPage]["card_id"], normal));
            view.WindowIcon.SetActive(true);
        }

        /// <summary>
		/// ウィンドウのキャラ名を変更.
		/// </summary>
		private void ChangeWindowName()
        {
            // Both fields come from the current page, so the speaker can change from page to page.
            view.WindowName.text = (string)TalkDict[NowTalkPage]["card_name"];
            view.WindowHonerName.text = (string)TalkDict[NowTalkPage]["honor_name"];
        }

        /// <summary>
		/// 閉じ最中処理の起動.
		/// </summary>
		public void Closing()
        {
            // This can be called from outside to end the talk at once. It hides the tap area,
            // clears the state and removes the action with Result(true).
            isClosing = true;

            view.m_clickableArea.gameObject.SetActive(false);

            Reset();
            OnComplete();
        }

        #endregion

        #endregion
    }
}
