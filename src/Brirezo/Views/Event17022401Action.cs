/*
 * Runs an event screen built around a paged book. On load it fills the event image cache if it is
 * not flagged as filled, loads effect and sound bundles, fetches event state from the server and
 * opens the book at a page chosen from that state. Bookmark taps, the close button and flicks each
 * store a target in m_nextPage and call PageChange, which fades the quest panel out. Only when
 * that fade reports back does OnPageChange start the book animation. The animation's finish
 * callback sets the page, and OnBookFinalize clears m_nextPage and m_isMoving. Prologue and
 * epilogue buttons fetch a scenario, play it in a popup and then reload this action.
 */
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Types;
using Or.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Events;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event17022401Action : Brirezo.Core.Action<Event17022401View>
    {
        /// <summary>
        /// Used to build every event image path and passed to the how-to popup.
        /// </summary>
        private int m_event_id = 17022401;

        //表示ページ数
        private int m_open_page_num = 0;
        /// <summary>
        /// Target page of the move in progress. 0 means "one step" to OnBookForwardFinish and
        /// OnBookBackFinish, and OnBookFinalize resets it to 0 after each animation.
        /// </summary>
        private int m_nextPage = 0;
        /// <summary>
        /// Shown in EventResourceCount_text. It is overwritten by setParams and by a shop purchase
        /// result.
        /// </summary>
        private int m_material_quantity = 0;
        /// <summary>
        /// When true, BookMarkInitialize also creates the shop bookmark.
        /// </summary>
        private bool m_isShop = false;
        /// <summary>
        /// When true, OnViewLoad starts the book with COVER_STOP and then runs AddBookMark.
        /// </summary>
        private bool m_isAddBookmark = false;
        
        private bool m_isFirstAccess = false;
        /// <summary>
        /// Set by PageChange and cleared only in OnBookFinalize. While set, new page changes, gated
        /// input and resume refreshes are ignored.
        /// </summary>
        private bool m_isMoving = false;

        /// <summary>
        /// These guards keep event handlers from being subscribed twice, because setParams and view
        /// setup run again on refresh and after the release effect.
        /// </summary>
        private bool isQuestInitialize = false;
        private bool isBookInitialize = false;
        /// <summary>
        /// The book action picked by PageChange. OnPageChange reads it later, once the quest panel
        /// fade-out has finished.
        /// </summary>
        private Event17022401_BookController.BookActions m_changeParam = Event17022401_BookController.BookActions.NONE;

        /// <summary>
        /// Deck list and food shop lineup, passed to QuestDeckPopupAction. They are refetched only
        /// when the server response contains page_list.
        /// </summary>
        private JsonCollection m_decks;
        private JsonDictionary m_foodShop;
        /// <summary>
        /// Snapshots read by the box-limit and food checks in OnQuestEnter.
        /// </summary>
        private Brirezo.Models.UserStatus m_status;
        private Brirezo.Models.UserResource m_resource;

        /// <summary>
        /// isClickBT is the short input lock set by BTResetInit and cleared by BTReset. isResume
        /// records whether a post-background refresh has finished since the last pause.
        /// </summary>
        private bool isClickBT = false;
        private bool isResume = false;

        /// <summary>
        /// Order matters here. Images must be cached before the title sprite is read, params must
        /// arrive before the page limit uses the quest page count, and the page must be set before
        /// BookInitialize reads getNowPage.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            //デフォルトリソースを破棄
            Resources.UnloadUnusedAssets();

            // The image bundle load and the cache build are skipped when the cache is already
            // flagged. setEventImageCache sets that flag after it fills the cache.
            if (!Container.Get<SpriteCacheService>().getIsEventImageCache())
            {
                Container.Get<SpriteCacheService>().EventImageCacheClear();

                // 画像の読み込み
                yield return StartCoroutine(loadAssetImages());

                // 該当イベント内で使用するすべての画像のキャッシュを作成する
                setEventImageCache();
            }

            // エフェクトの読み込み
            yield return StartCoroutine(loadLWFAsset());

            // サウンドの読み込み
            yield return StartCoroutine(loadSounds());

            // The title sprite is taken from the cache, not from the bundle, so it depends on
            // setEventImageCache having run on this load or an earlier one.
            string titlepath = Brirezo.Helpers.ImageHelper.GetEventImagePath(m_event_id, "title", Brirezo.Helpers.ImageHelper.EventImageTypes.PNG);
            Sprite cacheTitlespr = Container.Get<SpriteCacheService>().getEventImageCache(titlepath);
            view.titleImage.sprite = cacheTitlespr;

            // The enter log call is awaited before the event state is requested.
            yield return engine.rpc.CallWait(Event17022401.SaveEnterLog());

            // JSONパラメータ取得
            yield return StartCoroutine(setParams());

            // ページ最大枚数設定
            view.BookController.setPageLimit(view.QuestUIController.getMaxPage());

            //prologue画面表示まではまだしない.
            if (!dispatcher.getIsPrologueViewed())
            {
                //クエストが解放されている場合、解放済みの最大ページを表示しOPEN開始、クエスト未解放ならページ０からOpenActionなし
                if (view.QuestUIController.getMaxPage() > 0)
                {
                    //終話を１度でも読んでいたなら、記録されたページ数を表示し、再開する
                    if(m_open_page_num >= 1){
                        // Example: the prologue is not marked viewed, 3 pages are released and the
                        // saved open_page_num is 2, so the book opens at page 2. A saved 0 opens
                        // at page 0 instead.
                        view.BookController.setPage(m_open_page_num);
                    }else{
                        view.BookController.setPage(0);
                    }
                }
                else
                {
                    view.BookController.setPage(0);
                }
            }
            else
            {
                // Once the dispatcher reports the prologue as viewed, the book starts at the cover
                // whatever page was saved.
                view.BookController.setPage(0);
            }
            // If the book reports STOP when its start animation ends, OnBookOpenFinish sets the
            // page to m_nextPage. That is why it holds the start page here and not 0.
            m_nextPage = view.BookController.getNowPage();


            engine.sound.Bgm.Play("magicschool");

            // Listeners are added once per load; a second call would attach duplicate handlers.
            SetListener();
            if (m_isAddBookmark)
            {
                // COVER_STOP skips the cover sound in BookInitialize, and AddBookMark then asks
                // the server to release quests and may play the release effect.
                BookInitialize(Event17022401_BookController.BookActions.COVER_STOP);
                BookMarkInitialize(view.BookController.getNowPage());
                yield return StartCoroutine(AddBookMark());
            }
            else
            {
                // The default COVER_START becomes STOP inside BookInitialize whenever the starting
                // page is not 0.
                BookInitialize();
                BookMarkInitialize(view.BookController.getNowPage());
            }
        }

        /// <summary>
        /// Starts the bundle request and yields one frame at a time until it reports isDone.
        /// </summary>
        private IEnumerator loadAssetImages()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("EventImages/17022401", null, false);
            req.Request();
            while (!req.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Loads the effect bundle the same way, polling isDone every frame.
        /// </summary>
        private IEnumerator loadLWFAsset()
        {
            ParallelRequest req = new ParallelRequest();

            req.LoadIndex();
            req.LoadBundleAsync("LwfdatasEvent/17022401");
            req.Request();

            while (!req.isDone)
            {
                yield return null;
            }
        }

        private IEnumerator loadSounds()
        {
            // The BGM is loaded here so the Play calls after loading and after scenarios can find
            // it.
            var sound = Container.Get<SoundService>();
            yield return StartCoroutine(sound.loadBGMs(new string[]{"magicschool"}));
        }

        /// <summary>
        /// Hooked to the book's setPageEvent. Only pages above 0 are saved to the dispatcher, so
        /// returning to the cover keeps the last open page as the saved one.
        /// </summary>
        private void OnSetPage(int _page)
        {
            if (_page > 0)
            {
                dispatcher.setEvent17022401SavePage(_page);
            }
        }

        private IEnumerator setParams()
        {
            // Every key is optional. A missing key leaves the field at its previous value, so a
            // refresh keeps older values for keys the server omits. The casts expect int and bool
            // values.
            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17022401.Get(), response);
            JsonDictionary event_17022401 = (JsonDictionary)response.result;

            if (event_17022401.ContainsKey("open_page_num"))
                m_open_page_num = (int)event_17022401["open_page_num"];

            if (event_17022401.ContainsKey("is_shop"))
                m_isShop = (bool)event_17022401["is_shop"];

            if (event_17022401.ContainsKey("is_add_bookmark"))
                m_isAddBookmark = (bool)event_17022401["is_add_bookmark"];

            if (event_17022401.ContainsKey("material_quantity"))
                m_material_quantity = (int)event_17022401["material_quantity"];

            // クエスト
            if (event_17022401.ContainsKey("page_list"))
            {
                // With page_list present, the quest controller gets the pages, the user snapshots
                // are taken, quest handlers are wired once, and decks and food shop are fetched in
                // sequence. Without it, those fields stay as they were, which is null on a first
                // load.
                JsonCollection pagelist = (JsonCollection)event_17022401["page_list"];
                view.QuestUIController.setPageLists(pagelist);
                m_status = engine.user.status;
                m_resource = engine.user.resource;
                QuestInitialize();

                yield return StartCoroutine(GetDecks());
                yield return StartCoroutine(GetFoodShop());
            }

            // Called last so the counter shows the quantity just parsed.
            refreshResources();
        }


        private void OnGlobalItemUsed()
        {
            // Runs the refresh as a coroutine so the caller returns at once.
            StartCoroutine(refreshView());
        }

        private IEnumerator refreshView()
        {
            // After the new state arrives, the quest panel is redrawn for the page the book
            // currently shows.
            yield return StartCoroutine(setParams());
            view.QuestUIController.setUIparts(view.BookController.getNowPage());
            refreshResources();
        }

        public void refreshResources()
        {
            // The gauge updates itself; the counter text comes from m_material_quantity.
            view.foodGauge.UpdateResources();
            view.EventResourceCount_text.text = m_material_quantity.ToString();
        }

        private void SetListener()
        {
            view.HowtoButton.onClick.AddListener(OnClickHowToButton);
            view.BookCloseButton.onClick.AddListener(OnClickBookCloseButton);

            view.header.homeButton.onClick.AddListener(OnClickHomeButton);

            // FlickEventer must be on the same GameObject; otherwise GetComponent returns null and
            // this line throws.
            GetComponent<FlickEventer>().SetLister(OnFlick);
        }

        //クエスト情報の初期化
        private void QuestInitialize()
        {
            if (!isQuestInitialize)
            {
                // Quest panel buttons and the fade-finished event are routed to this action only
                // on the first call.
                view.QuestUIController.enterbuttonEvent += OnQuestEnter;
                view.QuestUIController.enterProloguebuttonEvent += OnQuestPrologueEnter;
                view.QuestUIController.enterEpiloguebuttonEvent += OnQuestEpilogueEnter;
                view.QuestUIController.FadeFinalizeEvent += OnQuestUIFade;
                // Alpha 0 keeps the quest panel hidden until OnBookFinalize fades it in on an open
                // page.
                view.QuestUIController.ResetAlpha(0f);

                isQuestInitialize = true;
            }
        }

        private void QuestUI_FadeIn()
        {
            // The fade result comes back through FadeFinalizeEvent to OnQuestUIFade.
            view.QuestUIController.FadeInit(true);
        }

        private void QuestUI_FadeOut()
        {
            view.QuestUIController.FadeInit(false);
        }

        //QuestUIController.cs OnFinalizeで呼び出される
        public void OnQuestUIFade(bool _isFadeIn)
        {
            // Only the end of a fade-out continues a page move. The end of a fade-in needs no
            // follow-up.
            if (!_isFadeIn)
            {
                OnPageChange();
                Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.GACHA_RESUME_START);
            }
        }

        //プロローグ表示ページなら有効
        public void setPrologueButton()
        {
            // The prologue button is enabled only while the book shows page 0 (the cover).
            bool isprologue = false;
            if (view.BookController.getNowPage() == 0)
            {
                isprologue = true;
            }

            view.QuestUIController.setPrologueButton(isprologue);
        }

        private void BookInitialize(Event17022401_BookController.BookActions _startAction = Event17022401_BookController.BookActions.COVER_START)
        {
            if (!isBookInitialize)
            {
                // The prologue button stays off during the start animation; OnBookFinalize sets it
                // again for the resulting page.
                view.QuestUIController.setPrologueButton(false);

                view.LWF_BG.Init();

                // Every finished book animation is reported to OnBookAction, which chooses the
                // follow-up.
                view.BookController.FinalizeEvent += OnBookAction;

                //ページ設定イベント登録
                view.BookController.setPageEvent += OnSetPage;

                //何ページ目から表示するか
                int pagenum = view.BookController.getNowPage();

                //０ページではないならば、コンテストから表示
                if (pagenum != 0)
                {
                    // Any non-cover start, including a COVER_STOP request, becomes STOP, so the
                    // book opens directly at that page.
                    _startAction = Event17022401_BookController.BookActions.STOP;
                }

                //本表紙演出再生するならSE再生
                if(_startAction == Event17022401_BookController.BookActions.COVER_START){
                    // The cover sound plays only for COVER_START, so the add-bookmark start stays
                    // silent.
                    Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17022401_BOOKMARK_ADD_1);
                }
                
                //表紙演出を再生せず開始
                view.BookController.Init(pagenum, _startAction);
             
                isBookInitialize = true;
            }
        }

        //ブックマーク表示情報を現在のページ情報毎に初期化
        private void BookMarkInitialize(int _page)
        {
            // Creates only the bookmarks that do not exist yet, from the created count up to the
            // released page count, so calling it again after more pages are released adds just the
            // new ones. Example: 2 created and 4 released gives types 2 and 3, which
            // OnBookMarkButton maps to pages 3 and 4.
            int l_pagemax = view.QuestUIController.getMaxPage();

            //ブックマーク生成済み数取得
            List<GameObject> l_bookmarkobjs = view.BookMarkController.getAllCreatedObjs();
            int l_createdbookmarkcount = 0;
            if(l_bookmarkobjs != null){
                // A null list is treated as zero bookmarks created.
                l_createdbookmarkcount = l_bookmarkobjs.Count;
            }

            //ページ数ブックマークを生成し、イベント登録する
            for(int i=l_createdbookmarkcount; i < l_pagemax; i++){
                //先頭ページ状態ならブックマークを折りこませておく
                if(_page != 0){
                    // With the book open, new bookmarks are made in the BKM_1_OPEN position; on
                    // the cover they are made in BKM_1_CLOSE.
                    Event17022401_BookMarkLWF tmpBookmark = view.BookMarkController.Make((Event17022401_BookMarkBase.BookMarkType)(i), Event17022401_BookMarkBase.PositionType.BKM_1_OPEN, Event17022401_BookMarkBase.BookMarkActions.NONE);
                    tmpBookmark.enterbuttonEvent += OnBookMarkButton;

                }else{
                    Event17022401_BookMarkLWF tmpBookmark = view.BookMarkController.Make((Event17022401_BookMarkBase.BookMarkType)(i), Event17022401_BookMarkBase.PositionType.BKM_1_CLOSE, Event17022401_BookMarkBase.BookMarkActions.NONE);
                    tmpBookmark.enterbuttonEvent += OnBookMarkButton;
                }
             }

            //ショップブックマークを生成済みかチェック
            if (m_isShop)
            {
                // The shop bookmark is created once; later calls find the existing object and skip
                // it.
                GameObject l_bookmarkshopobj = view.BookMarkController.getShopCreatedObj();

                //ショップブックマークが未生成ならばしていし、イベント登録する
                if (l_bookmarkshopobj == null)
                {
                    Event17022401_BookMarkLWF tmpBookmark = view.BookMarkController.MakeShop(Event17022401_BookMarkBase.BookMarkType.SHOP, Event17022401_BookMarkBase.PositionType.BKM_1_CLOSE, Event17022401_BookMarkBase.BookMarkActions.NONE);
                    tmpBookmark.enterbuttonEvent += OnBookMarkButton;
                }
            }
           
            //ページ数で閉じるボタン状態変更
            if (view.BookController.getPageLimit() > 0)
            {
                // The close button is shown when at least one page exists, and it can be pressed
                // only while the book is past the cover.
                view.BookCloseButton.gameObject.SetActive(true);

                //本が開別状態かチェック
                if (view.BookController.getNowPage() > 0)
                {
                    view.BookCloseButton.interactable = true;
                }
                else
                {
                    view.BookCloseButton.interactable = false;
                }
            }
            else
            {
                // With no released pages, the close button is hidden entirely.
                view.BookCloseButton.gameObject.SetActive(false);
            }
        }

        //追加されたブックマーク演出
        private IEnumerator AddBookMark()
        {
            RpcService.Response response_ReleaseQuest = engine.rpc.ObtainResponse();
            // The release result is read as an int. Any value above 0 plays the release effect,
            // and 0 finishes without it.
            yield return engine.rpc.CallWait(Event17022401.ReleaseQuest(), response_ReleaseQuest);
            JsonObject ReleaseQuest = response_ReleaseQuest.result;
            // Casts the result to a string only for the log.
            Debug.Log("ReleaseQuest : " + (string)ReleaseQuest);
            //esult 0:なんともなし．1:アイテム返却エラーひっかかった.2:すべて終了．3:01の結果状態がない
            if ((int)ReleaseQuest > 0)
            {
                //EFファイルの読み込み等行っているので、直で呼び出せない
                ReleaseEffectInit();
            }
        }

        private void ReleaseEffectInit()
        {
            string tmpMC = "release_MC";

            // たまに発生するのでcheck
            if (tmpMC != string.Empty)
            {
                // Queues the EF1 popup; when it closes, the callback continues with
                // OnReleaseEffectEndInit.
                Event17022401_EF1_PopupAction.Args a = new Event17022401_EF1_PopupAction.Args("sp_201702_alice_world_release", tmpMC, true, 0.8f);
                dispatcher.AddPopupAction<Event17022401_EF1_PopupAction>(a, null, (r) => {
                    Debug.Log("ReleaseEffectInit End");
                    OnReleaseEffectEndInit();
                });
            }
        }

        //ブックマーク追加演出が終了した時の処理
        private void OnReleaseEffectEndInit()
        {
            // Stopping by name before starting by name keeps only one ReleaseEffectEnd running.
            // The string must match the method name.
            StopCoroutine("ReleaseEffectEnd");
			StartCoroutine("ReleaseEffectEnd");	
		}

		/// <summary>
		/// Remembers the current page, refetches state (which may contain newly released pages),
		/// raises the page limit, restores the page, creates the missing bookmarks and then plays
		/// their add effect.
		/// </summary>
		private IEnumerator ReleaseEffectEnd()
        {
            //現在ページ番号をストック
            int openedPage = view.BookController.getNowPage();
			yield return StartCoroutine(setParams ());  
            
            //ページ最大枚数設定
            view.BookController.setPageLimit(view.QuestUIController.getMaxPage());

            //表示ページ状態に戻す
            view.BookController.setPage(openedPage);
            // Keeps m_nextPage in step with the restored page so a later STOP finish does not jump
            // elsewhere.
            m_nextPage = openedPage;
            // The new page limit is both the bookmark position input and the effect target.
            int newpage = view.BookController.getPageLimit();

            // Passing the page limit means any newly made bookmark starts in the OPEN position
            // whenever the limit is above 0, before the add effect moves it.
            BookMarkInitialize(newpage);      
			
			//重ねた追加ブックマークを消去していく演出

            string tmpAction = "open";
            // Example: on the cover (openedPage 0) the effect uses "close"; on page 2 with a limit
            // of 3 it uses "open"; with a limit of 1 it uses "close" whatever the page.
            if(newpage <= 1 || openedPage <= 0){
                tmpAction = "close";
            }

            view.BookMarkController.BookMarkParamChange_AddEffect(tmpAction, newpage);
            Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17022401_BOOKMARK_ADD_1);
		}

        //Callback Actions

        public void OnBookMarkButton(Event17022401_BookMarkBase.BookMarkType _type)
        {
            // The tap is dropped while a move runs or during the short input lock.
            if (!BTResetInit())
            {
                return;
            }

            switch (_type)
            {
                case Event17022401_BookMarkBase.BookMarkType.SHOP:
                    OnShopOpen();
                    break;
                default:
                    // Page bookmark types are zero-based indexes, so type 0 moves to page 1.
                    OnPageMove((int)_type + 1);
                    break;
            }
        }

        /// <summary>
        /// Maps each finished book animation to its follow-up. OPEN and STOP share a handler, as do
        /// COVER_START and COVER_STOP, and any other action is ignored.
        /// </summary>
        public void OnBookAction(Event17022401_BookController.BookActions _Action)
        {
            switch (_Action)
            {
                case Event17022401_BookController.BookActions.BACK:
                    OnBookBackFinish();
                    break;
                case Event17022401_BookController.BookActions.FORWARD:
                    OnBookForwardFinish();
                    break;
                case Event17022401_BookController.BookActions.OPEN:
                case Event17022401_BookController.BookActions.STOP:
                    OnBookOpenFinish();
                    break;
                case Event17022401_BookController.BookActions.CLOSE:
                    OnBookCloseFinish();
                    break;
                case Event17022401_BookController.BookActions.COVER_START:
                case Event17022401_BookController.BookActions.COVER_STOP:
                    OnBookCoverStartFinish();
                    break;
                default:
                    break;
            }
        }

        //本Actions
        public void OnBookOpen()
        {
            // Bookmarks start their close action before the book animation, using the current page
            // and the page limit.
            view.BookMarkController.BookMarkCloseActionAll(view.BookController.getNowPage(), view.BookController.getPageLimit());
            view.BookController.BookAction(Event17022401_BookController.BookActions.OPEN);
        }
        public void OnBookOpenFinish()
        {
            // Moves to the stored target, switches the book to the resting STOP state and reopens
            // the bookmarks for the new page.
            view.BookController.setPage(m_nextPage);
            view.BookController.BookAction(Event17022401_BookController.BookActions.STOP);
            view.BookMarkController.BookMarkParamChangeAll("open", Event17022401_BookMarkBase.BookMarkActions.BOTTOM_ON, view.BookController.getNowPage());
            OnBookFinalize();
        }

        public void OnBookClose()
        {
            view.BookMarkController.BookMarkCloseActionAll(view.BookController.getNowPage(), view.BookController.getPageLimit());
            view.BookController.BookAction(Event17022401_BookController.BookActions.CLOSE);
        }
        public void OnBookCloseFinish()
        {
            // Every close path shown sets m_nextPage to 0, so this returns the book to the cover.
            view.BookController.setPage(m_nextPage);
            view.BookController.BookAction(Event17022401_BookController.BookActions.COVER_STOP);
            view.BookMarkController.BookMarkParamChangeAll("close", Event17022401_BookMarkBase.BookMarkActions.BOTTOM_ON, view.BookController.getNowPage());
            OnBookFinalize();
        }

        public void OnBookCoverStartFinish()
        {
            // No page is set here; the page chosen before initialization stays.
            view.BookController.BookAction(Event17022401_BookController.BookActions.COVER_STOP);
            view.BookMarkController.BookMarkParamChangeAll("close", Event17022401_BookMarkBase.BookMarkActions.BOTTOM_ON, view.BookController.getNowPage());
            OnBookFinalize();
        }

        public void OnBookForward()
        {
            view.BookMarkController.BookMarkCloseActionAll(view.BookController.getNowPage(), view.BookController.getPageLimit());
            view.BookController.BookAction(Event17022401_BookController.BookActions.FORWARD);
        }

        public void OnBookForwardFinish()
        {
            // A bookmark tap gives an explicit target, while a flick stores 0 for one step.
            // Example: a flick on page 1 ends on page 2, and a tap on bookmark type 3 from page 1
            // ends on page 4.
            if (m_nextPage != 0)
            {
                view.BookController.setPage(m_nextPage);
            }
            else
            {
                view.BookController.setPagePlus();
            }
            view.BookController.BookAction(Event17022401_BookController.BookActions.STOP);
            view.BookMarkController.BookMarkParamChangeAll("open", Event17022401_BookMarkBase.BookMarkActions.BOTTOM_ON, view.BookController.getNowPage());
            OnBookFinalize();
        }

        public void OnBookBack()
        {
            view.BookMarkController.BookMarkCloseActionAll(view.BookController.getNowPage(), view.BookController.getPageLimit());
            view.BookController.BookAction(Event17022401_BookController.BookActions.BACK);
        }

        public void OnBookBackFinish()
        {
            // Example: a flick back on page 3 stores 0 and ends on page 2, while a tap on bookmark
            // type 0 from page 3 stores 1 and ends on page 1.
            if (m_nextPage != 0)
            {
                view.BookController.setPage(m_nextPage);
            }
            else
            {
                view.BookController.setPageMinus();
            }
            view.BookController.BookAction(Event17022401_BookController.BookActions.STOP);
            view.BookMarkController.BookMarkParamChangeAll("open", Event17022401_BookMarkBase.BookMarkActions.BOTTOM_ON, view.BookController.getNowPage());
            OnBookFinalize();
        }

        private void OnBookFinalize()
        {
            // Shared end of every book animation. It redraws the quest panel, fades it in on an
            // open page, resets the target, updates the prologue and close buttons, and releases
            // m_isMoving last.
            view.QuestUIController.setUIparts(view.BookController.getNowPage());

            //クエスト詳細画面フェードイン
            if (view.BookController.getNowPage() > 0)
            {
                QuestUI_FadeIn();
            }

            // Reset so the next flick moves one step unless a new target is stored.
            m_nextPage = 0;
            setPrologueButton();

            //本を閉じごボタンが効くか
            if (view.BookController.getNowPage() > 0)
            {
                view.BookCloseButton.interactable = true;
            }
            else
            {
                view.BookCloseButton.interactable = false;
            }

			// Cleared last so no new move can start while this page's UI is still being set.
			m_isMoving = false;
        }

        //本ページ変更時(ページマークタップ、本を閉じるボタンタップ、フリック)
        public void OnPageMove(int _nextpage)
        {
            // Used by bookmark taps. The same page is ignored, a higher page opens the book from
            // the cover or turns forward from an open page, and a lower page turns back. Example:
            // tapping type 0 on page 2 gives target 1 and BACK.
            int l_nowpage = view.BookController.getNowPage();

            //変わらない場合は何もしない
            if (l_nowpage == _nextpage)
            {
                return;
            }
            //前へ
            else if (l_nowpage < _nextpage)
            {
                //先頭以外
                if (l_nowpage > 0)
                {
                    m_nextPage = _nextpage;
                    PageChange(Event17022401_BookController.BookActions.FORWARD);
                }
                else
                {
                    m_nextPage = _nextpage;
                    PageChange(Event17022401_BookController.BookActions.OPEN);
                }
            }
            //後へ
            else
            {
                m_nextPage = _nextpage;
                PageChange(Event17022401_BookController.BookActions.BACK);
            }
        }

        /// <summary>
        /// Allows one move at a time. It records the action and starts the quest panel fade-out;
        /// the book animation starts only when OnQuestUIFade receives the fade-out end.
        /// </summary>
        private void PageChange(Event17022401_BookController.BookActions _changeParam)
        {
            //ページ変更中の場合はリターン
            if (m_isMoving)
            {
                return;
            }
            m_isMoving = true;

            //プロローグボタンを無効化
            view.QuestUIController.setPrologueButton(false);

            // Stored because the fade callback carries only the fade direction, not the action.
            m_changeParam = _changeParam;
            //クエスト詳細画面フェードアウト
            QuestUI_FadeOut();
        }

        private void OnPageChange()
        {
            // Only BACK, FORWARD, OPEN and CLOSE start an animation; any other stored value does
            // nothing.
            switch (m_changeParam)
            {
                //本アクションを移す
                case Event17022401_BookController.BookActions.BACK:
                    OnBookBack();
                    break;
                case Event17022401_BookController.BookActions.FORWARD:
                    OnBookForward();
                    break;
                case Event17022401_BookController.BookActions.OPEN:
                    OnBookOpen();
                    break;
                case Event17022401_BookController.BookActions.CLOSE:
                    OnBookClose();
                    break;
            }
        }

        private void OnFlick(FlickEventer.Param param)
        {
            // An angle at or beyond ±150 counts as forward, one within ±30 counts as back, and all
            // other angles are ignored.
            if (!BTResetInit())
            {
                return;
            }

            //フリック方向判定

            float flick_angle = param.angle;

            //前へ(角度150 <= Angle<= -150で判定が両サイドなので分けています)
            if (flick_angle >= 150 || flick_angle <= -150)
            {
                //最終ページなら閉じるフリックを受け付けないで処理終了
                if (view.BookController.getNowPage() >= view.BookController.getPageLimit())
                {
                    // Example: with a page limit of 3, a forward flick on page 3 does nothing.
                    return;
                }

                //先頭以外
                if (view.BookController.getNowPage() > 0)
                {
                    // A target of 0 tells OnBookForwardFinish to move one page.
                    m_nextPage = 0;
                    PageChange(Event17022401_BookController.BookActions.FORWARD);
                }
                else
                {
                    // A forward flick on the cover opens the book at page 1.
                    m_nextPage = 1;
                    PageChange(Event17022401_BookController.BookActions.OPEN);
                }
            }
            //後へ
            else if(flick_angle <= 30 && flick_angle >= -30){
                //2ページ目以降でフリックした場合は1页戻る
                if (view.BookController.getNowPage() > 1)
                {
                    //Back
                    m_nextPage = 0;
                    // A back flick above page 1 turns back one page; on page 1 it closes the book,
                    // and on the cover it does nothing.
                    PageChange(Event17022401_BookController.BookActions.BACK);
                }
                //最終ページの場合
                else{
                    //閉じる
                    if (view.BookController.getNowPage() > 0){
                        // With a target of 0, OnBookCloseFinish puts the book on the cover.
                        m_nextPage = 0;
                        PageChange(Event17022401_BookController.BookActions.CLOSE);
                    }
                }
            }
        }

		// ショップ
		public void OnShopOpen() {
            // Opens the shop popup with no arguments.
            ShopInit();
        }

        private void ShopInit()
        {
            // Only a result whose isBought is set changes anything. Its quantity replaces the
            // local count and the display is refreshed, while other or null results are ignored.
            dispatcher.AddPopupAction<Event17022401ShopPopupAction>(null, null, (r) => {
                Event17022401ShopPopupAction.Result tmpResult = r as Event17022401ShopPopupAction.Result;
                if (tmpResult != null)
                {
                    if (tmpResult.isBought)
                    {
                        //クエスト素材更新
                        m_material_quantity = tmpResult.quantity;
                        refreshResources();
                    }
                }

            });
        }

        // クエストPopup
        private IEnumerator GetDecks()
        {
            // Fetches every deck for the quest deck popup.
            var repsonse = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Deck.GetAll(), repsonse);
            m_decks = repsonse.result.collection;
        }

        private IEnumerator GetFoodShop()
        {
            // Requests the lineup for the one shop id in this array; the result dictionary goes to
            // the deck popup.
            int[] shops =
            {
                1000,
            };
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Resource.GetShopLineup(shops), response);
            m_foodShop = response.result.dictionary;
        }

        public void OnQuestEnter(JsonDictionary _questinfo = null)
        {
            // Requests without quest info or without stage_id are ignored.
            if (_questinfo != null)
            {
                Debug.Log("_questinfo : " + _questinfo);
                if (_questinfo.ContainsKey("stage_id"))
                {
                    JsonDictionary questinfo = null;
                    questinfo = _questinfo;

                    // The loading modal opens before the checks, and each exit path below closes
                    // it before returning or showing a popup.
                    Container.Get<ModalService>().OpenLoading();
                    // Checks run in this order: the card box, then the other boxes, then food, and
                    // only then does the deck popup open.
                    if (m_status.isOverCardBox)
                    {
                        // 制限オーバー（カード：%s枚）
                        dispatcher.AddPopupAction<UnitLimitErrorPopupAction>(null);
                        Container.Get<ModalService>().CloseLoading();
                        return;
                    }

                    if (m_status.isOverItemBox || m_status.isOverRuneBox || m_status.isOverExpanderBox || m_status.isOverAccessoryBox || m_status.isOverArmorBox || m_status.isOverWeaponBox || m_status.isOverCostumeBox)
                    {
                        // 制限オーバー（アイテム：%s枚）
                        dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>(null);
                        Container.Get<ModalService>().CloseLoading();
                        return;
                    }

                    // Example: with maxFood 100 and a quest needing 120 food, the alert is shown
                    // and the deck popup does not open.
                    if (m_resource.maxFood < (long)questinfo["need_resource"].dictionary["food"])
                    {
                        //クエスト消費食料が食料上限を超えているので受注できないalert
                        Container.Get<ModalService>().OpenAlert("クエスト受注不可", "クエストの消費食料が食料上限を超えているため\nクエストを受注できません。");
                        Container.Get<ModalService>().CloseLoading();

                        return;
                    }

                    var args = new QuestDeckPopupAction.Args(m_decks, questinfo, m_foodShop, "special");
                    // Loading closes just before the deck popup is queued.
                    Container.Get<ModalService>().CloseLoading();
                    dispatcher.AddPopupAction<QuestDeckPopupAction>(args);
                }
            }
        }

        /*プロローグ受注*/
        //コールバック
        public void OnQuestPrologueEnter(bool _isEnter)
        {
            // Gated by the input lock; the scenario coroutine is then restarted by name so only
            // one runs.
            if (!BTResetInit())
            {
                return;
            }

            //シナリオ再生ンコルーチン登録し
            StopCoroutine("PrologueEnter");
            StartCoroutine("PrologueEnter");
        }
        
        //プロローグシナリオをAPIから取得し再生
        private IEnumerator PrologueEnter()
        {
            // Without "scenes" in the response nothing else happens and the main UI stays visible.
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17022401.PrologueEnter(), response);
            JsonDictionary Prologue = (JsonDictionary)response.result;

            if (Prologue.ContainsKey("scenes"))
            {
                //シナリオ再生前に表示ページ状態を切り替えたことをClientView側に認知させるため一時的にメインUIを不可視状態に
                view.mainUI.alpha = 0;

                //シナリオ再生用データ作成
                dispatcher.setIsPrologueViewed(true);
                // The viewed flag set just above makes the reload that follows PrologueFinish open
                // the book at page 0.
                TalkAction.Args args = new TalkAction.Args(Prologue, true);
                dispatcher.AddPopupAction<TalkAction>(args, null, (r) =>
                {
                    // When the scenario popup closes, the effect layer is hidden, the BGM is
                    // restarted and the finish call is sent.
                    view.effectUI.SetActive(false);
                    engine.sound.Bgm.Play("magicschool");
                    PrologueEnterFinalize();
                }, true, new NullableColor(0f, 0f, 0f, 0f));
            }
        }

        //シナリオ終了後処理
        private void PrologueEnterFinalize()
        {
            if (!BTResetInit())
            {
                return;
            }

            // Loading stays up until PrologueFinishFinalize, after the server has acknowledged the
            // finish.
            Container.Get<ModalService>().OpenLoading();

            //シナリオ終了後、データ送信
            StopCoroutine("PrologueFinish");
            StartCoroutine("PrologueFinish");
        }

        //プロローグ終了時の送信
        private IEnumerator PrologueFinish()
        {
            var response = engine.rpc.ObtainResponse();
            // The reload waits for this call, so it runs only after the server response.
            yield return engine.rpc.CallWait(Event17022401.PrologueFinish(), response);
            PrologueFinishFinalize();
        }

        private void PrologueFinishFinalize()
        {
            // ローディング画面を解除
            Container.Get<ModalService>().CloseLoading();

            //画面を再描画するために、今回はRecall
            dispatcher.MoveAction<Event17022401Action>();
        }

        /*エピローグ受注*/
        //コールバック
        public void OnQuestEpilogueEnter(bool _isEnter)
        {
            // Same gate and named restart as the prologue path.
            if (!BTResetInit())
            {
                return;
            }

            //シナリオ再生ンコルーチン登録し
            StopCoroutine("EpilogueEnter");
            StartCoroutine("EpilogueEnter");
        }

        //エピローグシナリオをAPIから取得し再生
        private IEnumerator EpilogueEnter()
        {
            // Unlike the prologue path, no viewed flag is set and no finish call is sent; the
            // popup callback reloads the action directly.
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17022401.EpilogueEnter(), response);
            JsonDictionary Epilogue = (JsonDictionary)response.result;

            if (Epilogue.ContainsKey("scenes"))
            {
                //シナリオ再生前に表示ページ状態を切り替えたことをClientView側に認知させるため一時的にメインUIを不可視状態に
                view.mainUI.alpha = 0;

                //シナリオ再生用データ作成
                TalkAction.Args args = new TalkAction.Args(Epilogue, true);
                dispatcher.AddPopupAction<TalkAction>(args, null, (r) =>
                {
                    view.effectUI.SetActive(false);
                    engine.sound.Bgm.Play("magicschool");

                    //画面を再描画するために、今回はRecall
                    dispatcher.MoveAction<Event17022401Action>();
                }, true, new NullableColor(0f, 0f, 0f, 0f));
            }
        }        

        /// <summary>
        /// Returns true only when no move is running and no lock is held. In that case it sets the
        /// lock and starts BTReset, which clears it after about 0.3 seconds. Example: of two taps
        /// 0.1 seconds apart, the second is refused. Callers must stop when it returns false.
        /// </summary>
        private bool BTResetInit()
        {
            //異動中は無視
            if (m_isMoving)
            {
                return false;
            }

            if (!isClickBT)
            {
                isClickBT = true;
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                return true;
            }
            return false;
        }

        //BTRESET
        private IEnumerator BTReset()
        {
            // Adds frame time until it reaches 0.3 seconds, about 18 frames at 60 fps, then clears
            // the lock.
            float timer = 0;
            bool isTimer = true;
            while (isTimer)
            {
                timer += Time.deltaTime;
                if (timer >= 0.3f)
                {
                    timer = 0;
                    isTimer = false;
                }

                yield return null;
            }
            BTResetFinalize();
        }

        private void BTResetFinalize()
        {
            StopCoroutine("BTReset");
            // Releases the lock so the next tap is accepted.
            isClickBT = false;
        }

        private void OnClickHomeButton()
        {
            if (!BTResetInit())
            {
                return;
            }

            // Leaves the event screen for MypageAction.
            dispatcher.MoveAction<MypageAction>();
        }

        public void OnClickBookCloseButton()
        {
            if (!BTResetInit())
            {
                return;
            }

            //最終ページ状態からは使用しない
            if(view.BookController.getNowPage() <= 0){
                return;
            }

            // A target of 0 makes OnBookCloseFinish return the book to the cover.
            m_nextPage = 0;
            PageChange(Event17022401_BookController.BookActions.CLOSE);
        }

        //ヘルプ
        private void FirstAccess()
        {
            HowToInit(m_isFirstAccess);
        }

        private void HowToInit(bool _isFirst = false)
        {
            // Opens the how-to popup with the first-access flag and event id; its result is not
            // used.
            HowToPopupAction.Args args = new HowToPopupAction.Args(_isFirst, m_event_id);
            dispatcher.AddPopupAction<HowToPopupAction>(args, null, (r) =>
            {

            });
        }
        
        private void OnClickHowToButton()
        {
            if (!BTResetInit())
            {
                return;
            }

            // Plays the click sound before the popup opens.
            Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);
            HowToInit(false);
        }
        
        //アプリが裏に回った時呼び出し
        private void OnApplicationPause(bool pauseStatus)
        {
            //ページめくり移動中なら無視
            if (m_isMoving)
            {
                // During a page turn, both pause and resume are ignored, so isResume is left
                // unchanged.
                return;
            }
            
            //裏に回る時
            if (pauseStatus)
            {
                //Pauseコール時のフラグが立っていなければ、Resume時にImage等CacheからReloadをしない
                isResume = false;
            }
            //裏から戻る時
            else if (!isResume)
            {
                StopCoroutine(Resume());
                StartCoroutine(Resume());
            }
        }

        //アプリ復帰時、ページに合わせた画像等をCacheより取得させて再描画する
        private IEnumerator Resume()
        {
            // A refresh happens only when the book is open past the cover; the cover needs no
            // redraw.
            Debug.Log("Resume");

            //移動中ならこのプロセスには入らない
            if (m_isMoving)
            {
                yield break;
            }

            //再描画が起こるのは閉じている以外はなし
            int openedPage = view.BookController.getNowPage();

            // refreshView refetches state and redraws the quest panel for the open page.
            if(openedPage > 0){
                yield return StartCoroutine(refreshView());
            }

            //ページ処理後にレジュームを完了するため、return直前に処理終了
            isResume = true;
        }

        //イベント内クエスト画像のキャッシュを作成
        private void setEventImageCache()
        {
            //全クエストパターンに対応するよう、考えられるパスで画像をすべてキャッシュに突っ込んでいます

            //タイトル画像
            string titlepath = Brirezo.Helpers.ImageHelper.GetEventImagePath(m_event_id, "title", Brirezo.Helpers.ImageHelper.EventImageTypes.PNG);
            // Loads sprites synchronously from the bundle fetched by loadAssetImages, so it must
            // run after that load has finished.
            AssetLoadService tmpLoad = Container.Get<AssetLoadService>();
            Sprite tmpSprite = tmpLoad.LoadBundleAsset<Sprite>(titlepath);
            Container.Get<SpriteCacheService>().EventImageCache(titlepath, tmpSprite);

            //イベントの説明画像
            string howtopath = Brirezo.Helpers.ImageHelper.GetEventImagePath(m_event_id, "howto", Brirezo.Helpers.ImageHelper.EventImageTypes.JPG);
            AssetLoadService tmpLoad2 = Container.Get<AssetLoadService>();
            Sprite tmpSprite2 = tmpLoad2.LoadBundleAsset<Sprite>(howtopath);
            Container.Get<SpriteCacheService>().EventImageCache(howtopath, tmpSprite2);

            //クエスト難易度画像
            string[] questkind = {"beginner", "advance", "special",  "epilogue", "special_illust", "epilogue_illust"};

            //０回目はcoverのためいらない
            for(int i = 1; i <= 3; i++){
                foreach (string kitem in questkind){

                    // The event id is concatenated first and {0} is then filled with the page. For
                    // example, page 2 with "special" gives EventImages/<event
                    // id>/page_2/special.png.
                    string imagepath = string.Format("EventImages/" + m_event_id + "/page_{0}/" + kitem + ".png", i);
                    AssetLoadService tmpLoad3 = Container.Get<AssetLoadService>();
                    Sprite tmpSprite3 = tmpLoad3.LoadBundleAsset<Sprite>(imagepath);

                    //対象ディレクトリが存在した場合のみキャッシュする
                    if (tmpSprite3 != null)
                    {
                        Container.Get<SpriteCacheService>().EventImageCache(imagepath, tmpSprite3);                        
                    }
                }
            }
            // Setting the flag makes later loads skip the image bundle and this cache build.
            Container.Get<SpriteCacheService>().setIsEventImageCache(true);

        }
    }
}
