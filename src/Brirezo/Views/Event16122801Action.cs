/*
 * Runs the screen for event 16122801: it checks that the event is live, loads its asset bundles,
 * fetches the event state from the server and keeps the progress bar, deck icons, buttons and
 * message feed in step with it. refreshGet is the single place that copies the server response
 * into fields such as m_isConquest, m_rest_time, m_need_time, m_boxes and m_feed, so it has to
 * finish before the drawing methods read them. Two endless coroutines run after load: RefreshTimer
 * re-fetches state while a conquest is running, and LogTimer pushes one feed entry into the line
 * display every few seconds. Button handlers share the m_isButtonClick debounce, then start RPC
 * coroutines (clear assignment, enter, suspend, finish) that end with a refresh. Finishing chains
 * a prize result action and then a deck result action before the screen resets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using Brirezo;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;

using Or.Serialization;

using UniLinq;

namespace Brirezo.Views {

    /// <summary>
    /// Action bound to Event16122801View; every UI element it touches is reached through the
    /// inherited view field.
    /// </summary>
    public class Event16122801Action : Brirezo.Core.Action<Event16122801View> {

    /**
     * private const
     */
        private const float REFRESH_TIME = 60.0f;
        /// <summary>
        /// Seconds between feed entries shown by LogTimer. REFRESH_TIME above is both the slow poll
        /// interval and the rest-time threshold under which RefreshTimer polls every 20 seconds.
        /// </summary>
        private const float LOG_REFRESH_TIME = 5.0f;
        /// <summary>
        /// Number of feed entries drawn at load, and also how far RefleshFeed steps back from a
        /// resumed entry so that earlier context is shown again.
        /// </summary>
        private const int FIRST_LOGS = 4;

    /** private */

        private float 						m_refresh_timer = 0.0f;
        /// <summary>
        /// Accumulates frame time for LogTimer; OnViewLoad sets it to LOG_REFRESH_TIME so the next
        /// LogTimer frame shows an entry at once.
        /// </summary>
        private float						m_log_refresh_timer = 0.0f;
        /// <summary>
        /// Raw dictionary from the most recent Get call; refreshGet and DeckAllRemove replace it,
        /// and DeckSetFirst and RuinsSearchFinish read its cards from it.
        /// </summary>
        private JsonDictionary				m_event_16122801 = null;
        /// <summary>
        /// Copied from is_first_access; when true, OnViewLoad clears the saved feed id and opens
        /// the how-to popup with the first-time flag.
        /// </summary>
        private bool						m_isFirstAccess = false;
        /// <summary>
        /// Full conquest duration in seconds from need_time; also used as rest time whenever no
        /// conquest is running.
        /// </summary>
        private float						m_need_time = 0.0f;
        /// <summary>
        /// Server-reported remaining seconds; autoProgress counts down from it locally without
        /// changing it, so only a refresh lowers it.
        /// </summary>
        private float						m_rest_time = 0.0f;
        /// <summary>
        /// Food a conquest costs; compared with the user's maxFood before the enter popup opens.
        /// </summary>
        private int							m_need_food = 0;
        private int							m_food = 0;
        /// <summary>
        /// True only when the response's conquest entry is a dictionary; it locks deck editing and
        /// swaps the start button for the stop or result button.
        /// </summary>
        private bool						m_isConquest= false;
        private JsonDictionary 				m_Conquest;
        /// <summary>
        /// Box data from conquest.boxes, set to null when no conquest runs; a conquest dictionary
        /// without boxes keeps the previous value.
        /// </summary>
        private JsonCollection 				m_boxes;
        /// <summary>
        /// Latest feed list; a response without feed leaves the previous list in place.
        /// </summary>
        private JsonCollection				m_feed;
        private JsonCollection 				m_cardsInfo;
        /// <summary>
        /// One instantiated icon per deck card; destroyed and rebuilt whenever the deck is redrawn
        /// or cleared.
        /// </summary>
        private GameObject[] 				CardIcons;
        /// <summary>
        /// Number of cards in the deck; the start button is enabled only when it is above zero.
        /// </summary>
        private int 						m_deckCount = 0;
        /// <summary>
        /// cardSeqId of each deck card in deck order, sent to EnterConquest; null means there is no
        /// deck to send.
        /// </summary>
        private long[]						m_CardSeqIds;
        private string						m_elevation = string.Empty;
        private List<int> 					m_NowEventMainIDs;

        /// <summary>
        /// Feed line objects by slot, parented to view.LinePoints at the same index; shifting
        /// reaches slot m_lineLimit at most, so indexes 0 to 6 are used.
        /// </summary>
        private GameObject[] 				m_lines = new GameObject[8];
        /// <summary>
        /// Index into the feed list of the next entry to draw.
        /// </summary>
        private int							m_messageIndex = 0;
        /// <summary>
        /// Next free display slot; zero means nothing has been drawn yet, so the first entry skips
        /// the shift.
        /// </summary>
        private int							m_lineIndex = 0;
        /// <summary>
        /// Slot whose line is destroyed when the lines shift, which keeps at most this many lines
        /// visible below it.
        /// </summary>
        private int 						m_lineLimit = 6;
        /// <summary>
        /// Feed id restored from PlayerPrefs; RefleshFeed searches for it once, and it is cleared
        /// after the first entry that has an id is drawn.
        /// </summary>
        private string 						m_lastID = string.Empty;
        /// <summary>
        /// Ensures autoProgressFinish refreshes only once; it is reset only in OnViewLoad.
        /// </summary>
        private bool						m_isAutoProgressFinish = false;
        /// <summary>
        /// Set false on pause and true when the resume refresh ends.
        /// </summary>
        private bool						isResume = false;
        /// <summary>
        /// Kept so RefreshTimerInit can stop the running loop before it starts another, which
        /// avoids two polling loops.
        /// </summary>
        private Coroutine					m_refreshTimerCoroutine = null;
        private Coroutine					m_logTimerCoroutine = null;

		/// <summary>
		/// True for 0.8 seconds after any handled click; every click handler returns early while it
		/// is set.
		/// </summary>
		public bool m_isButtonClick = false;

    /**
     * methods
     */
        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
        {
            // The screen continues only if 16122801 is among the current event main ids; otherwise
            // it shows an alert whose confirm returns to the mypage.
            bool isEventEnable = false;
            
            m_NowEventMainIDs = EventHelper.getNowEventMainIDs();
            if (m_NowEventMainIDs != null)
            {
                foreach (int i in m_NowEventMainIDs)
                {
                    if( i== 16122801)
                    {
                        isEventEnable=true;
                    }
                }
            }
            if(!isEventEnable)
            {
                Or.DI.Container.Get<ModalService>().OpenAlert("イベント期間外", "イベント期間外です。社長室に戻ります。", onErrorConfirmed, true, 0.8f); 
                // yield break leaves the rest of the load undone; navigation is left to the alert
                // callback.
                yield break;
            }
            
            // Frees unused assets before the two event bundles load one after the other.
            Resources.UnloadUnusedAssets();
            yield return StartCoroutine(loadAssetImages());
            yield return StartCoroutine(loadAsset());

			// The cast pins the literal to the int overload; the title image loads lazily from the
			// event image bundle path.
			string titlePath = ImageHelper.GetEventImagePath ((int)16122801, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.GetComponent<ImageLazyLoader> ().Load (titlePath);


            // Must finish before DeckSetFirst and StartProgress, because both read the fields and
            // response that this call fills.
            yield return StartCoroutine(refreshGet());
            
			DeckSetFirst ();
            StartProgress();
            // Draws the boxes from the freshly fetched m_boxes, which is null when no conquest
            // runs.
            view.Iprogress.setBoxesIcon(m_boxes, true);
            
            // Listeners are added once per load; each button call later passes through the
            // debounce check.
            SetListener();
            setRuinsSearchButtonState();

            RefreshTimerInit();
            LogTimerInit();
            view.LWF_ResultBtn.Init();
            // Re-arms the single post-countdown refresh for this visit.
            m_isAutoProgressFinish = false;
            // First visit: clear the saved feed id so the feed starts from the top, then show the
            // how-to popup in first-time mode.
            if(m_isFirstAccess)
            {
                PlayerPrefs.SetString("Event16122801FeedID", string.Empty);
                FirstAccess();
            }
            else
            {
                // Later visits resume the feed from the entry last drawn on a previous visit.
                m_lastID = PlayerPrefs.GetString("Event16122801FeedID");
            }
            
            // Each call draws one entry (two lines when it needs a continuation line), so up to
            // FIRST_LOGS entries appear at once.
            for(int i=0; i< FIRST_LOGS; i++)
            {
                RefleshFeed();
            }

            m_log_refresh_timer = LOG_REFRESH_TIME;
            Or.DI.Container.Get<SoundService>().Bgm.PlayMypageBGM();
        }
        //============================================================
        void onErrorConfirmed()
        {
            // Alert callback used when the event is not active.
            dispatcher.MoveAction<MypageAction>();
        }
        //============================================================
        private IEnumerator loadAssetImages ()
        {
            // Loads the index and the event image bundle, then yields every frame until the
            // request reports done.
            var req = new ParallelRequest ();
            req.LoadIndex ();
            req.LoadBundleAsync ("EventImages/16122801");
            req.Request ();
            
            while (!req.isDone)
            {
                yield return null;
            }
        }
        //============================================================
        private IEnumerator loadAsset ()
        {
            // Same polling pattern as loadAssetImages, for the event's LWF data bundle.
            var req = new ParallelRequest ();
            req.LoadIndex ();
            req.LoadBundleAsync ("LwfdatasEvent/16122801");
            req.Request ();
            
            while (!req.isDone)
            {
                yield return null;
            }
        }
        //------------------------------------------------------------
        void FirstAccess()
        {
            // Passes the stored first-access flag, which is true on this path, so the popup opens
            // in first-time mode.
            HowToInit (m_isFirstAccess);
        }

        void HowToInit(bool _isFirst = false)
        {            
            var args = new Event16122801HowToPopupAction.Args(_isFirst);
            // The popup's result is ignored.
            dispatcher.AddPopupAction<Event16122801HowToPopupAction>(args, null, (result) => {});
        }
        
        void OnClickHowToButton()
        {
			// Plays the click sound; the help popup then opens without the first-time flag.
			Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);

            HowToInit ();
        }
        //------------------------------------------------------------
        void LogTimerInit()
        {
            // Restarts the feed loop, stopping the previous instance through its saved handle so
            // only one loop advances the feed.
            if (m_logTimerCoroutine != null)
            {
                StopCoroutine (m_logTimerCoroutine);
            }
            m_logTimerCoroutine = StartCoroutine (LogTimer ());
        }
        
        IEnumerator LogTimer()
        {
            // The loop has no exit; it runs until it is stopped through m_logTimerCoroutine.
            bool isRefresh = true;
            
            while(isRefresh)
            {
                // When 5 seconds of frame time add up, the counter resets and one feed entry is
                // drawn.
                m_log_refresh_timer += Time.deltaTime;
                if(m_log_refresh_timer >= LOG_REFRESH_TIME)
                {
                    m_log_refresh_timer = 0.0f;
                    RefleshFeed();
                }
                
                yield return null;
            }
        }
        
        
        
        
        
        //------------------------------------------------------------
        bool isFinish()
        {
            // The countdown counts as finished only during a conquest whose server rest time has
            // reached zero or less.
            bool check = false;
            if(m_isConquest == true && m_rest_time <= 0.0f)
            {
                check = true;
            }
            return check;
        }
        
        void StartProgress()
        {
            // The string-named form lets StopCoroutine("autoProgress") end a running countdown
            // before a new one starts from the new rest time.
            if(m_isConquest == true)
            {
                view.Iprogress.setProgress(m_need_time, m_rest_time, isFinish(), m_isConquest);
                StopCoroutine("autoProgress");
                StartCoroutine("autoProgress");
            }
            else
            {
                // Without a conquest the bar shows the full duration as remaining, and any
                // countdown is stopped.
                view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);
                StopCoroutine("autoProgress");
            }
        }
        
        void ResetProgress()
        {
            // Draws a full bar and clears the box icons; used after a result has been collected.
            view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);
            
            view.Iprogress.setBoxesIcon (null, true);
        }
        
        //------------------------------------------------------------
        void RefreshTimerInit()
        {
            // Restarts the polling loop through its saved handle, as LogTimerInit does for the
            // feed.
            if (m_refreshTimerCoroutine != null)
            {
                StopCoroutine(m_refreshTimerCoroutine);
            }
            m_refreshTimerCoroutine = StartCoroutine(RefreshTimer());
        }
        
        IEnumerator RefreshTimer()
        {
            bool isRefresh = true;
            
            while(isRefresh)
            {
                // The timer only advances during a conquest, so idle time does not count toward
                // the next poll.
                if(m_isConquest == true)
                {
                    m_refresh_timer += Time.deltaTime;
                    
                    // With 60 seconds or less left the screen polls every 20 seconds, otherwise
                    // every 60; for example, a rest of 45 seconds polls every 20.
                    if(m_rest_time <= REFRESH_TIME)
                    {
                        if(m_refresh_timer >= 20.0f)
                        {
                            m_refresh_timer = 0.0f;
                            // Yielding on the refresh pauses this loop until the request and the
                            // redraw finish.
                            yield return StartCoroutine(refreshView());
                        }
                    }
                    else
                    {
                        if(m_refresh_timer >= REFRESH_TIME)
                        {
                            m_refresh_timer = 0.0f;
                            yield return StartCoroutine(refreshView());
                        }
                    }
                }
                
                yield return null;
            }
        }
        
        /// <summary>
        /// Fetches state, then redraws the progress bar, boxes, buttons and food gauge from the new
        /// fields.
        /// </summary>
        IEnumerator refreshView()
        {
            yield return StartCoroutine(refreshGet());
            StartProgress();
            view.Iprogress.setBoxesIcon(m_boxes);
            setRuinsSearchButtonState();
            view.foodGauge.UpdateResources();
        }
        
        /// <summary>
        /// Item use can change food or time, so the whole view is fetched and redrawn.
        /// </summary>
        void OnGlobalItemUsed()
        {
            StartCoroutine(refreshView());
        }
        
        IEnumerator refreshGet()
        {
            // Fetches the event state, waits for it, and copies the response into fields; the
            // result is cast to a dictionary.
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Event16122801.Get (), response);
            m_event_16122801 = (JsonDictionary)response.result;
            
            // Each key is optional; a missing key keeps the field's previous value.
            if(m_event_16122801.ContainsKey("is_first_access"))
            {
                m_isFirstAccess = (bool)m_event_16122801["is_first_access"];
            }
            
            if(m_event_16122801.ContainsKey("elevation"))
            {
                m_elevation = (string)m_event_16122801["elevation"];
                view.txt_Floor.text = m_elevation;
            }
            if(m_event_16122801.ContainsKey("need_time"))
            {
                m_need_time = (float)m_event_16122801["need_time"];
            }
            if(m_event_16122801.ContainsKey("need_food"))
            {
                m_need_food = (int)m_event_16122801["need_food"];
                view.txt_NeedFoods.text = m_need_food.ToString();
            }
            if(m_event_16122801.ContainsKey("food"))
            {
                m_food = (int)m_event_16122801["food"];
            }
            // A conquest entry that is present but not a dictionary is treated the same as a
            // missing one: no conquest, full rest time, no boxes.
            if(m_event_16122801.ContainsKey("conquest"))
            {
                JsonObject conq = m_event_16122801["conquest"];
                if(conq.IsDictionary == true)
                {
                    m_Conquest = null;
                    m_Conquest = (JsonDictionary)m_event_16122801["conquest"];
                    if(m_Conquest.ContainsKey("rest_time"))
                    {
                        // A conquest without rest_time keeps the previous remaining time.
                        m_rest_time = (float)m_Conquest["rest_time"];
                    }
                    m_isConquest = true;                
                    if(m_Conquest.ContainsKey("boxes"))
                    {
                        m_boxes = (JsonCollection)m_Conquest["boxes"];
                    }
                }
                else
                {
                    // Resetting rest time to need_time makes the bar and countdown show a full
                    // duration when idle.
                    m_isConquest = false;
                    m_rest_time = m_need_time;
                    m_boxes = null;
                }
            }
            else
            {
                m_isConquest = false;
                m_rest_time = m_need_time;
                m_boxes = null;
            }
            
            if(m_event_16122801.ContainsKey("feed"))
            {
                m_feed = (JsonCollection)m_event_16122801["feed"];
            }
        }

        /// <summary>
        /// Draws the next feed entry into the shifting line display; it is called at load and by
        /// LogTimer.
        /// </summary>
        private void RefleshFeed()
        {
            if(m_feed != null)
            {
                List<JsonDictionary> jsonDic = new List<JsonDictionary>();
                
                // Casts each feed element to a dictionary so entries can be indexed by position.
                jsonDic = m_feed.Select((JsonObject a) => {
                    return (JsonDictionary)a;
                }).ToList();
                
                // Nothing is left to draw once the index passes the end of the feed.
                if(m_messageIndex >= jsonDic.Count)
                {
                    return;
                }
                
                //idを探して差分からリフレッシュ
                if(m_lastID != string.Empty)
                {
                    int tempIndex = 0;
                    foreach(JsonDictionary messageTemp in jsonDic)
                    {
                        
                        string id = string.Empty;
                        
                        if(messageTemp.ContainsKey("id"))
                        {
                            id = (string)messageTemp["id"];
                        }
                        
                        if(m_lastID == id)
                        {
                            m_messageIndex = tempIndex;
                        }
                        tempIndex++;
                    }
                    
                    
                    if(m_messageIndex >= jsonDic.Count)
                    {
                        return;
                    }
                    
                    // Steps back so earlier entries replay; for example, a saved id at index 10
                    // gives 6, so the first four calls draw entries 6 to 9. An index of 4 or less
                    // is kept as it is.
                    if(m_messageIndex > FIRST_LOGS)
                    {
                        m_messageIndex = m_messageIndex - FIRST_LOGS;
                    }
                }
                
                //フィードここから---------------------------------------
                if(jsonDic.Count < m_lineLimit)
                {
                    return;
                }
                
                JsonDictionary logData = null;
                logData = jsonDic[m_messageIndex];

                // Only entries with a date are drawn; the text colour defaults to white when
                // date_color is missing.
                if(logData != null && logData.ContainsKey("date"))
                {
                    string dateColor = "ffffff";
                    
                    //id
                    if(logData.ContainsKey("id"))
                    {
                        // Saves each drawn id so the next visit resumes here, and clears m_lastID
                        // so later calls skip the search.
                        PlayerPrefs.SetString("Event16122801FeedID", (string)logData["id"]);
                        m_lastID = string.Empty;
                    }
                    
                    //dateColor
                    if(logData.ContainsKey("date_color"))
                    {
                        dateColor = (string)logData["date_color"];
                    }
                    
                    //date
                    string dateTemp = (string)logData["date"];
                    
                    //message
                    if(logData.ContainsKey("messages"))
                    {         
                        JsonCollection messages = (JsonCollection)logData["messages"];

                        // Shifts each line down one slot, working from the bottom up so each line
                        // moves before its target slot is overwritten. The line in slot
                        // m_lineLimit is destroyed, and moved lines are reparented to the next
                        // LinePoint at zero offset.
                        if(m_lineIndex > 0)
                        {
                            for (int i = m_lineLimit; i >= 0; i--)
                            {
                                if (m_lines[i] != null)
                                {
                                    if (i == m_lineLimit)
                                    {
                                        GameObject.Destroy(m_lines[i]);
                                    }
                                    else
                                    {
                                        m_lines[i + 1] = m_lines[i];
                                        m_lines[i + 1 ].transform.SetParent(view.LinePoints[i + 1].transform);
                                        m_lines[i + 1].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
                                    }
                                }
                            }
                        }
                        // New entries always enter at slot 0, at the top.
                        m_lineIndex = 0;
                        m_lines[m_lineIndex] = view.Feeder.AddtextLine(dateTemp, dateColor, messages);
                        m_lines[m_lineIndex].transform.SetParent(view.LinePoints[m_lineIndex].transform);
                        m_lines[m_lineIndex].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
                        Event16122801feedlinetext script_class = m_lines[m_lineIndex].GetComponent<Event16122801feedlinetext>();
                        m_messageIndex++;
                        m_lineIndex++;

                        // When the drawn line reports an LF message, a continuation line is added
                        // in slot 1. The shift loop stops at i > 0, so the new slot 0 line stays
                        // in place.
                        if(script_class.getIsLFMessage())
                        {
                            if(m_lineIndex > 0)
                            {
                                for (int i = m_lineLimit; i > 0; i--)
                                {
                                    if (m_lines[i] != null)
                                    {
                                        if (i == m_lineLimit)
                                        {
                                            GameObject.Destroy(m_lines[i]);
                                        }
                                        else
                                        {
                                            m_lines[i + 1] = m_lines[i];
                                            m_lines[i + 1 ].transform.SetParent(view.LinePoints[i + 1].transform);
                                            m_lines[i + 1].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
                                        }
                                    }
                                }
                            }
                            m_lineIndex = 1;
                            m_lines[m_lineIndex] = view.Feeder.AddtextLine(dateTemp, dateColor, messages, true);
                            m_lines[m_lineIndex].transform.SetParent(view.LinePoints[m_lineIndex].transform);
                            m_lines[m_lineIndex].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
                            m_lineIndex++;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the deck icons from the cards in the latest response; without a cards key only
        /// the remove button state changes, and the icons and count stay as they were.
        /// </summary>
        private void DeckSetFirst()
        {
            if (m_event_16122801.ContainsKey ("cards"))
            {
                m_cardsInfo = (JsonCollection)m_event_16122801["cards"];
                
                m_deckCount = m_cardsInfo.Count;
                
                Card[] cards = ModelHelper.GetArray<Card>((JsonCollection)m_cardsInfo);
                
                DeckIconRefresh(cards);
            }
            else
            {
                ChangeAllRemoveButtonState (false);
            }
        }
        
        /// <summary>
        /// Copies each card's cardSeqId in deck order, replacing any earlier array.
        /// </summary>
        void setSeqIDs(Card[] cards)
        {
            m_CardSeqIds = null;
            m_CardSeqIds = new long[cards.Length];
            int tempCount = 0;
            foreach (var card in cards)
            {
                m_CardSeqIds[tempCount] = card.cardSeqId;
                tempCount++;
            }
        }
        
        private void DeckAllRemoveInit()
        {
            StartCoroutine(DeckAllRemove());
        }
        
        /// <summary>
        /// Assign(null) clears the deck on the server. Only a true result triggers a re-fetch and
        /// clears the icons; that re-fetch updates the raw response but not the conquest fields.
        /// </summary>
        private IEnumerator DeckAllRemove()
        {
            var resAssign = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Event16122801.Assign(null), resAssign);

            if ((bool)resAssign.result)
            {
                var response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Commands.Event16122801.Get (), response);
                m_event_16122801 = (JsonDictionary)response.result;

                OnRefreshAssignAllClear();
            }
        }
        
        /// <summary>
        /// Destroys the old icons and instantiates one per card under deckUIRootObj with the button
        /// disabled. The remove button is enabled only when at least one card exists; the seq ids
        /// and start button are updated last.
        /// </summary>
        private void DeckIconRefresh(Card[] cards)
        {
            m_deckCount = cards.Length;
            if (CardIcons != null)
            {
                foreach (var g in CardIcons)
                {
                    GameObject.Destroy(g);
                }
                CardIcons = null;
            }
            
            CardIcons = new GameObject[cards.Length];
            {
                int count = 0;
                foreach (var card in cards)
                {
                    CardIcons[count] = Instantiate(view.CardIcon) as GameObject;
                    CardIcons[count].transform.SetParent(view.deckUIRootObj.transform);
                    CardIcons[count].GetComponent<Button>().enabled = false;
                    CardBoxIcon CardBoxIcon = CardIcons[count].GetComponent<CardBoxIcon>();
                    CardBoxIcon.Initialize(card, false);
                    count++;
                }
                if(count > 0)
                {
                    ChangeAllRemoveButtonState (true);
                }
                else
                {
                    ChangeAllRemoveButtonState (false);
                }

                setSeqIDs(cards);
                setRuinsSearchButtonState();
            }
        }

        /// <summary>
        /// Clears the icons, count and seq ids, which leaves the start button unavailable after the
        /// next state update.
        /// </summary>
        public void OnRefreshAssignAllClear()
        {
            if (CardIcons != null)
            {
                foreach (var g in CardIcons)
                {
                    GameObject.Destroy(g);
                }
                CardIcons = null;
            }
            
            m_deckCount = 0;
            
            m_CardSeqIds = null;

            ChangeAllRemoveButtonState (false);
        }
        
        /// <summary>
        /// Rebuilds the deck display and seq ids from the given cards.
        /// </summary>
        public void OnRefreshAssign(Card[] cards)
        {
            DeckIconRefresh(cards);
        }
        
        /// <summary>
        /// During a conquest both deck buttons are disabled whatever the argument; otherwise remove
        /// follows the argument and assign is always enabled.
        /// </summary>
        void ChangeAllRemoveButtonState (bool isInteractable)
        {
            if(m_isConquest == true)
            {
                view.AllRemoveButton.interactable = false;
                view.AssignButton.interactable = false;
            }
            else
            {
                view.AllRemoveButton.interactable =   isInteractable;
                view.AssignButton.interactable = true;
            }
            // Image raycast targets follow interactable so disabled buttons do not catch touches.
            view.AllRemoveButtonImage.raycastTarget = view.AllRemoveButton.interactable;
            view.AssignButtonImage.raycastTarget = view.AssignButton.interactable;
            
            setRuinsSearchButtonState();
        }
        
        bool isRuinsSearchStart()
        {
            if(m_deckCount > 0)
            {
                return true;
            }
            return false;
        }
            
        /// <summary>
        /// Picks one of three button states: conquest with time left shows stop, conquest with no
        /// time left shows result, and no conquest shows start, which is enabled only with a
        /// non-empty deck.
        /// </summary>
        void setRuinsSearchButtonState()
        {
            if(m_isConquest == true)
            {
                view.stopButton.interactable = false;
                view.resultButton.interactable = false;
                view.stopButton.gameObject.SetActive(false);
                view.resultButton.gameObject.SetActive(false);
                view.startButton.gameObject.SetActive(false);
                // Decided from the server rest time, not from the local countdown in autoProgress.
                if(m_rest_time <= 0.0f)
                {
                    view.resultButton.gameObject.SetActive(true);
                    view.resultButton.interactable = true;
                    
                    view.Iprogress.textCountDownEnable(false, m_rest_time);
                }
                else
                {
                    view.stopButton.gameObject.SetActive(true);
                    view.stopButton.interactable = true;
                    
                    view.Iprogress.textCountDownEnable(true, m_rest_time);
                }
            }
            else
            {
                view.stopButton.gameObject.SetActive(false);
                view.resultButton.gameObject.SetActive(false);
                view.startButton.gameObject.SetActive(true);
                
                view.Iprogress.textCountDownEnable(true, m_rest_time);
                
                if(isRuinsSearchStart())
                {
                    view.startButton.interactable = true;
                }
                else
                {
                    view.startButton.interactable = false;
                }
            }
            
            view.startButtonImage.raycastTarget = view.startButton.interactable;
            view.stopButtonImage.raycastTarget = view.stopButton.interactable;
        }
        
        /// <summary>
        /// Does nothing without seq ids; otherwise it enters a conquest with the current deck and
        /// redraws from fresh state. The EnterConquest response is not inspected.
        /// </summary>
        private IEnumerator RuinsSearchStart()
        {
            if(m_CardSeqIds == null)
            {
                yield break;
            }
            
            var response = engine.rpc.ObtainResponse();
            
            yield return engine.rpc.CallWait(Commands.Event16122801.EnterConquest (m_CardSeqIds), response);
            
            // Runs before the refresh, so m_isConquest still holds the pre-enter value here.
            ChangeAllRemoveButtonState (false);

            yield return StartCoroutine(refreshView());
			DeckSetFirst ();        
        }
        
        /// <summary>
        /// Suspends, then fetches twice (refreshGet, then inside refreshView), and finally forces
        /// the bar, countdown and time text to show the full need_time.
        /// </summary>
        private IEnumerator RuinsSearchStop()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Event16122801.SuspendConquest (), response);
            yield return StartCoroutine(refreshGet());

            ChangeAllRemoveButtonState (true);
            
            yield return StartCoroutine(refreshView());
            DeckSetFirst ();

            view.Iprogress.setBoxesIcon (null, true);
            view.Iprogress.textCountDownEnable(true, m_need_time);
            view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);
            view.Iprogress.setTimeDirectText(m_need_time);
		}
        
        /// <summary>
        /// Finishes the conquest, re-reads the deck from fresh state, and passes the finish result
        /// dictionary to the result screens.
        /// </summary>
        private IEnumerator RuinsSearchFinish()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Event16122801.FinishConquest (), response);
            yield return StartCoroutine(refreshGet());

            m_cardsInfo = (JsonCollection)m_event_16122801["cards"];
            m_deckCount = m_cardsInfo.Count;
                
            JsonDictionary finishResult = (JsonDictionary)response.result;
            
            ResultInit(finishResult);
        }
        
        /// <summary>
        /// Opens the prize result; once it has loaded, its next button leads to the deck result,
        /// but only when the result has growth_cards.
        /// </summary>
        void ResultInit(JsonDictionary finishResult)
        {
            var args = new Event16122801ResultPrizeAction.Args(finishResult);
            dispatcher.AddAction<Event16122801ResultPrizeAction>(args, (_) =>
            {
                var nextAction = dispatcher.GetAction<Event16122801ResultPrizeAction>();
                nextAction.ClickNextButtonEvent += () =>
                {
                    if(finishResult.ContainsKey("growth_cards"))
                    {
                        OnResultDeckAction(finishResult);
                    }
                };
            });
        }
        
        void OnResultDeckAction(JsonDictionary finishResult)
        {            
            // Hands over growth cards, the deck read after finishing, and the elevation from the
            // finish result.
            var args = new Event16122801ResultDeckAction.Args((JsonCollection)finishResult["growth_cards"], m_cardsInfo, (string)finishResult["elevation"]);
            dispatcher.AddAction<Event16122801ResultDeckAction>(args, (_) =>
            {
                var nextAction = dispatcher.GetAction<Event16122801ResultDeckAction>();
                nextAction.ClickNextButtonEvent += () =>
                {
                    // Closing order: the deck result, then the prize result, and then the screen
                    // refreshes.
                    dispatcher.RemoveAction<Event16122801ResultDeckAction>();
                    dispatcher.RemoveAction<Event16122801ResultPrizeAction>();
                    StartCoroutine(resultFinish());
                };
            });
        }
        
        /// <summary>
        /// After a result, the deck buttons unlock, the bar is reset, and state and deck are
        /// redrawn.
        /// </summary>
        IEnumerator resultFinish()
        {
            yield return StartCoroutine(refreshGet());
            ChangeAllRemoveButtonState (true);
            ResetProgress();
            yield return StartCoroutine(refreshView());
            DeckSetFirst ();
        }
        
        /// <summary>
        /// Local countdown: each full second of frame time subtracts one more second from the
        /// displayed rest, while m_rest_time stays unchanged. For example, with a rest of 3.0 the
        /// bar shows 2, 1 and 0 over about three seconds.
        /// </summary>
        IEnumerator autoProgress()
        {
            bool isAutoProgress = true;
            
            float ProgTimer = 0.0f;
            float ProgUpdateTime = 1.0f;
            
            float AddOnRestTime = 0.0f;
        
            //current
            while(isAutoProgress && m_rest_time > 0.0f && m_isConquest == true)
            {
                ProgTimer += Time.deltaTime;
                if(ProgTimer >= ProgUpdateTime)
                {
                    ProgTimer = 0.0f;
                    AddOnRestTime += ProgUpdateTime;
                    view.Iprogress.setProgress(m_need_time, m_rest_time - AddOnRestTime, isFinish(), m_isConquest);
                    view.Iprogress.setBoxesIcon (m_boxes);
                    
                    if(m_rest_time - AddOnRestTime <= 0.0f)
                    {
                        isAutoProgress = false;
                        setRuinsSearchButtonState();
                    }
                }
                
                yield return null;
            }

            // When the loop ends (countdown reached zero, or the fields changed), one refresh
            // fetches server state, at most once per load.
            if(m_isAutoProgressFinish == false)
            {
                StartCoroutine(autoProgressFinish());
            }
        }
        
        /// <summary>
        /// Sets the flag before the refresh so a second caller cannot start another.
        /// </summary>
        IEnumerator autoProgressFinish()
        {
            StopCoroutine(autoProgress());
            
            if(m_isAutoProgressFinish == false)
            {
                m_isAutoProgressFinish = true;
                yield return StartCoroutine(refreshView());
            }
        }
        
	//------------------------------
    /**
     * event listeners
     */
        void SetListener()
        {
            // Wires each button to its handler; the home button belongs to the shared header.
            view.AssignButton.onClick.AddListener(OnClickAssign);
            view.AllRemoveButton.onClick.AddListener(OnClickRemove);
            
            view.startButton.onClick.AddListener(OnClickRuinsSearchStart);
            view.stopButton.onClick.AddListener(OnClickRuinsSearchStop);
            view.resultButton.onClick.AddListener(OnClickRuinsSearchResult);
            
            view.QuestButton.onClick.AddListener(OnClickQuestButton);
            view.HowToButton.onClick.AddListener(OnClickHowToButton);
            view.header.homeButton.onClick.AddListener(OnClickHomeButton);
        }

        /// <summary>
        /// Same debounce as every handler: ignore clicks during the 0.8 second window, otherwise
        /// open a new window and act.
        /// </summary>
        void OnClickHomeButton () {
            if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();

            // アクションをマイページに向かわせる.
            dispatcher.MoveAction<MypageAction> ();
        }

		public void OnClickAssign()
		{
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();

			// Deck assignment happens in the popup; OnRefreshAssign and OnRefreshAssignAllClear
			// are public so the deck display can be updated.
			dispatcher.AddPopupAction<Event16122801AssignPopupAction>();
		}

	    public void OnClickRemove()
	    {
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();
            
            DeckAllRemoveInit();
	    }
	    
	    public void OnClickRuinsSearchStart()
	    {
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();
	    
            UserResource userResource = Or.DI.Container.Get<UserService>().resource;
            // If the cost exceeds the user's maximum food, the click ends silently after the
            // debounce.
            if(m_need_food > userResource.maxFood)
            {
                return;
            }
            
            var args = new Event16122801EnterPopupAction.Args (m_food, m_need_food);
            // A non-null popup result with a non-empty deck starts the conquest; in every case the
            // view refreshes and the food gauge updates, so a start and a refresh can run at the
            // same time.
            dispatcher.AddPopupAction<Event16122801EnterPopupAction> (args, null, (ActionResult r) => {
                //ポップアップ遷移後はどっちにしろrefreshする
                
                if (r != null) {
                    if(isRuinsSearchStart())
                    {
                        StartCoroutine(RuinsSearchStart());
                    }
                    StartCoroutine(OnFoodShop());
                    view.foodGauge.UpdateResources();
                } else {
                    StartCoroutine(OnFoodShop());
                    view.foodGauge.UpdateResources();
                }
            });
	    }
        /// <summary>
        /// Refresh wrapper used after the enter popup closes.
        /// </summary>
        IEnumerator OnFoodShop()
        {
            yield return StartCoroutine(refreshView());
        }
        
	    public void OnClickRuinsSearchStop()
	    {
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();

            dispatcher.AddPopupAction<Event16122801SuspendPopupAction>(null, null, (ActionResult r) => {
                // A non-null result means the suspend was confirmed.
                if (r != null) {
                    StopCoroutine(StopLastCheck());
                    StartCoroutine(StopLastCheck());
                }
            });
	    }
	    
	    /// <summary>
	    /// Re-checks the server first: the suspend only happens if time remains, so a countdown
	    /// that ended while the popup was open is left for the result button.
	    /// </summary>
	    IEnumerator StopLastCheck()
	    {
	        yield return StartCoroutine(refreshGet());
	        if(m_rest_time > 0.0f)
	        {
                RefreshTimerInit();
                LogTimerInit();
                StopCoroutine(autoProgress());
                StartCoroutine(RuinsSearchStop());
            }
	    }
        
	    /// <summary>
	    /// Restarts both timers and collects the finished conquest's result.
	    /// </summary>
	    public void OnClickRuinsSearchResult()
	    {
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();
            
	        RefreshTimerInit();
            LogTimerInit();
            StopCoroutine(autoProgress());
            StartCoroutine(RuinsSearchFinish());
	    }
	    
	    public void OnClickQuestButton()
	    {
			if (m_isButtonClick) {
                return;
            }
            setIsButtonClick ();

	        // Quest settings are written before moving so that the quest screen opens on the
	        // special tab.
	        engine.userSettings.lastQuestMode = "quest";
	        engine.userSettings.currentQuestTab = "special";
	        dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
	    }
	    
	    /// <summary>
	    /// Unity pause message: returning from the background triggers one full refresh, because
	    /// time passes on the server while the app is paused.
	    /// </summary>
	    void OnApplicationPause(bool pauseStatus){
	        if (pauseStatus) {
	            isResume = false;
	        } else {
	            if (!isResume){
	                StopCoroutine(Resume());
	                StartCoroutine(Resume());
	            }
	        }
	    }
	    
	    IEnumerator Resume(){
	        UnityEngine.Debug.Log("Resume");
	        yield return StartCoroutine(refreshView());
	        isResume = true;
	    }


		/// <summary>
		/// Holds the debounce flag for 0.8 seconds of scaled time.
		/// </summary>
		IEnumerator ButtonClickTimer(){
            m_isButtonClick = true;
            yield return new WaitForSeconds(0.8f);
            m_isButtonClick = false;
        }

        /// <summary>
        /// Starts a new debounce window.
        /// </summary>
        void setIsButtonClick(){
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        /// <summary>
        /// Returns the background music to the mypage track.
        /// </summary>
        void OnBgmPlayerClose()
        {
            var sound = Or.DI.Container.Get<SoundService> ();
            sound.Bgm.PlayMypageBGM ();
        }
    }
}
