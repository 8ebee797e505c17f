/*
 * Drives the event assignment popup. On load it fetches the event state, then requests all cards
 * from the card box; that reply wires the listeners, restores the saved sort and job filter, and
 * calls OnFilter, which fills the list and calls AssignInit to draw the slots. m_assigns holds the
 * assigned card sequence ids in slot order. Clicking a card appends to it and remove buttons
 * shrink it. Each change is sent by the Assign coroutine, which fetches the event state again and
 * redraws. The assigned/isEventAssign flags on each Card decide whether its list icon is
 * clickable. m_isButtonClick drops clicks that arrive while a 0.8 s timer runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using UniRx;
using Or.DI;

using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Helpers;
using Or.Serialization;
using Brirezo.Views;
using Brirezo.Views.Event16122801;

namespace Brirezo.Views
{
    public class Event16122801AssignPopupAction : Action<Event16122801AssignPopupView>
    {
        /// <summary>
        /// Sort choices offered in the filter popup.
        /// </summary>
        private readonly SortType[] m_sortTypes = new SortType[]
        {
            SortType.LEVEL,
            SortType.RARITY,
            SortType.CARD_SEQ_ID,
            SortType.ASSIGN
        };

        /// <summary>
        /// The event state must arrive before the card request, because AssignInit, reached later
        /// through OnFilter, reads its "cards" entry.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Event16122801.Get(), response);
            m_event_16122801 = (JsonDictionary)response.result;

            // Stays disabled until setAllRemoveButtonStatus finds at least one assignment.
            view.AllRemoveButton.interactable = false;

            CardBoxGetCardsAll();

            yield break;
        }

        /// <summary>
        /// Redraws the slots from the event state. Without a "cards" key nothing happens, not even
        /// the icon and button updates. m_cardsInfo is replaced by the event's card list here,
        /// while m_cards still holds the full card box. When isFirst is true, each card_seq_id in
        /// that list is appended to m_assigns and flagged in m_cards, so the server's assignments
        /// seed local state once.
        /// </summary>
        void AssignInit(bool isFirst = false)
        {
            if (m_event_16122801.ContainsKey("cards"))
            {
                m_cardsInfo = (JsonCollection)m_event_16122801["cards"];
                Card[] cards = ModelHelper.GetArray<Card>(m_cardsInfo);
                if (isFirst)
                {
                    if (m_cardsInfo != null)
                    {
                        var cards2 = new List<JsonDictionary>();

                        cards2 = m_cardsInfo.Select(a => (JsonDictionary)a).ToList();

                        foreach (JsonDictionary cardDic in cards2)
                        {
                            JsonDictionary temp = null;
                            temp = cardDic;
                            if (temp != null && temp.ContainsKey("card_seq_id"))
                            {
                                setSeqID((long)temp["card_seq_id"]);
                                iconStatusSeqID((long)temp["card_seq_id"]);
                                iconStatus();
                            }
                        }
                    }
                }

                if (m_assigns != null)
                {
                    int t = 0;
                    // Slot t shows the card whose cardSeqId equals m_assigns[t], so slot order
                    // follows assignment order. isLimitOver keeps click-added entries within the
                    // number of slots.
                    foreach (long seqID in m_assigns)
                    {
                        Card card = cards.Where(i => i.cardSeqId == seqID).FirstOrDefault();

                        view.ac[t].SetAssignCharacter(card);
                        t++;
                    }

                    // Slots after the last assignment are cleared; for example, 2 assignments and
                    // 5 slots clear slots 2 to 4.
                    if (t < view.ac.Length) {
                        for (int i = t; i < view.ac.Length; i++) {
                            view.ac[i].EmptyAssignCharacter();
                        }
                    }

                    dispatcher.BroadcastEvent("OnRefreshAssign", cards);
                }
                else
                {
                    foreach (Brirezo.Views.Event16122801.Event16122801AssignCharacter v in view.ac) {
                        v.EmptyAssignCharacter();
                    }
                    // With no assignments every slot is cleared, and a separate all-clear event is
                    // broadcast instead of OnRefreshAssign.
                    dispatcher.BroadcastEvent("OnRefreshAssignAllClear");
                }
                // Pending removals are unflagged before the icons are refreshed, so freed cards
                // become clickable again in the same pass.
                setIconStatus();
                setAllRemoveButtonStatus();
            }
        }

        /// <summary>
        /// Slots are numbered by their position in view.ac, so getIndex lines up with indices into
        /// m_assigns. The card request is asynchronous, and setup continues in
        /// OnRpcCardBoxGetCardsAll.
        /// </summary>
        void CardBoxGetCardsAll(bool flg = false)
        {
            int i = 0;
            foreach (Brirezo.Views.Event16122801.Event16122801AssignCharacter v in view.ac) {
                v.EmptyAssignCharacter();
                v.setIndex(i);
                i++;
            }

            engine.rpc.Call(
                CardBox.GetCardsAll(false),
                OnRpcCardBoxGetCardsAll
            );
        }

		// RPC Response
        void OnRpcCardBoxGetCardsAll(JsonObject result)
        {
            // The reply is the full card collection, which becomes the source for m_cards.
            JsonCollection A = (JsonCollection)result;
            m_cardsInfo = A;
            SetAssignInitilize();
        }

        /// 設定を読込、初期化
        void SetAssignInitilize(){
            SetListener();

            // The saved sort type and job filter are applied with isInitialize set to true. That
            // initializes the list once and seeds m_assigns from the event state.
            m_cards = ModelHelper.GetArray<Card> (m_cardsInfo);
            m_setting = Container.Get<UserSettingsService> ();
            m_sortType = (SortType)m_setting.cardSortTypeTerritoryAssign;
            m_jobId = m_setting.cardFilterJobIdTerritoryAssign;
            view.assignRoot.SetActive(true);
            OnFilter(m_sortType, m_jobId, true);
        }

        void SetListener()
        {
            // 閉じるボタン
            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    RemoveSelf();
                });

            //　解除
            view.AllRemoveButton.onClick.AddListener(OnClickAllremove); 

            view.cardBoxList.ClickIconEvent += (icon) => {
                OnClickCardBoxIcon(icon);
            };

            view.cardBoxList.ClickFilterButtonEvent += (button) => {
                OnClickFilterButton();
            };

            // Each remove button passes its own slot object, so the handler can read the slot's
            // index and card.
            foreach (Brirezo.Views.Event16122801.Event16122801AssignCharacter v in view.ac) {
                GameObject button = v.gameObject;
                v.removeButton.OnClickAsObservable()
                    .Subscribe(_ => {
                        OnClickRemoveButton(button);
                    });

            }
        }

        /// <summary>
        /// The click timer starts before validation, so even an ignored click blocks other buttons
        /// for 0.8 s. The removal only proceeds when the slot's index lies within m_assigns and the
        /// id stored there matches the slot's card.
        /// </summary>
        void OnClickRemoveButton(GameObject button) {
            if (m_isButtonClick) {
                return;
            }

            setIsButtonClick();

            Event16122801AssignCharacter icon = button.GetComponent<Event16122801AssignCharacter>();
            if (m_assigns == null || icon.getIndex() >= m_assigns.Length || m_assigns[icon.getIndex()] != icon.card.cardSeqId) {
                return;
            }
            icon.removeButton.interactable = false;
            icon.card.assigned = false;
            icon.card.isEventAssign = false;
            m_removeSeqID = m_assigns[icon.getIndex()];

            if (m_assigns != null) {
                // Removing the only assignment sends an all-remove (null) instead of an empty
                // array. Assign(true) then copies m_assigns into m_AllremoveSeqID before nulling
                // it.
                if ( m_assigns.Length == 1) {
                    StartCoroutine(Assign(true));
                } else {
                    // Otherwise the removed entry is zeroed and the rest are copied in order into
                    // an array one shorter. For example, [5, 9, 12] with index 1 removed gives [5,
                    // 12]. Every entry equal to 0 is dropped.
                    long[] newAry = new long[m_assigns.Length - 1];
                    int i = 0;

                    m_assigns[icon.getIndex()] = 0;

                    foreach (long ass in m_assigns) {
                        if(ass == 0) {
                            continue;
                        }
                        newAry[i] = ass;
                        i++;
                    }
                    m_assigns = null;
                    m_assigns = newAry;
                    StartCoroutine(Assign());
                }
            }

            //　ステータスアイコン
            iconStatusSeqID(m_removeSeqID, true);
        }


        /// <summary>
        /// Ignored when every slot is filled or the click timer is running. The card is flagged and
        /// its icon locked locally first, then its id is appended and the whole list is sent.
        /// </summary>
        void OnClickCardBoxIcon(CardBoxIcon icon)
        {
            if (isLimitOver()){
                return;
            }
            if (m_isButtonClick) {
                return;
            }

            setIsButtonClick();
            icon.button.interactable = false;
            icon.card.isEventAssign = true;
            icon.card.assigned = true;
            Event16122801cardicon fmic = icon.GetComponent<Event16122801cardicon>();
            if (fmic != null)
            {
                fmic.setAssignIcon(true);
            }
            setSeqID(icon.card.cardSeqId);
            StartCoroutine(Assign());

        }

        /// <summary>
        /// Grows m_assigns by copying it into an array one longer with the id at the end. A null
        /// array becomes a one-element array. Duplicate ids are not checked.
        /// </summary>
        void setSeqID(long _seqID)
        {
            if (m_assigns == null) {
                m_assigns = new long[]{_seqID};
            } else {
                long[] newAry = new long[m_assigns.Length + 1];
                int i = 0;

                foreach (long ass in m_assigns) {
                    newAry[i] = ass;
                    i++;
                }

                newAry[i] = _seqID;

                m_assigns = null;
                m_assigns = new long[newAry.Length];
                m_assigns = newAry;
            }
        }

        void OnClickAllremove() {
            if (m_isButtonClick) {
                return;
            }
            setIsButtonClick();
            StartCoroutine(Assign(true));
        }
       
        /// <summary>
        /// Sends m_assigns, or null for all-remove, and reads a bool reply. On true it fetches the
        /// event state again before AssignInit, because AssignInit reads the new "cards" list. On
        /// false nothing is redrawn and the local flags set by the click remain.
        /// </summary>
        IEnumerator Assign(bool isAllRemove = false) {
            RpcService.Response resAssign = engine.rpc.ObtainResponse();
            if (isAllRemove) {
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16122801.Assign(null), resAssign);
            } else {
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16122801.Assign(m_assigns), resAssign);
            }

            if ((bool)resAssign.result) {
                RpcService.Response response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16122801.Get(), response);
                m_event_16122801 = (JsonDictionary)response.result;

                // The ids being cleared are kept so setIconStatus can unflag those cards, and then
                // m_assigns becomes null.
                if (isAllRemove) {
                    if (m_assigns != null) { 
                        m_AllremoveSeqID = null;
                        m_AllremoveSeqID = new long[m_assigns.Length];
                        m_AllremoveSeqID = m_assigns;
                    }
                    m_assigns = null;
                }
                AssignInit();
            }
            yield break;
        }

        /// <summary>
        /// Opens the filter popup with the current sort and job. Deciding closes it, applies
        /// OnFilter without initialization and plays a tab sound; cancelling only closes it.
        /// </summary>
        private void OnClickFilterButton()
        {
            if (m_isButtonClick) {
                return;
            }

            setIsButtonClick();

            CardFilterPopupAction.Args args = new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_jobId);

            dispatcher.AddPopupAction<CardFilterPopupAction>(
                args,
                (a) => {

                    CardFilterPopupAction action = dispatcher.GetAction<CardFilterPopupAction>();

                    action.OnDecide += (sortType, filteringJobId) =>
                    {
                        dispatcher.RemoveAction<CardFilterPopupAction>();
                        OnFilter(sortType, filteringJobId);

                        Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
                    };

                    action.OnCancel += () =>
                    {
                        dispatcher.RemoveAction<CardFilterPopupAction>();
                    };
                }
            );
        }

        /// <summary>
        /// Stores the sort and job, shows them on the filter button and saves them to the user
        /// settings, then builds the list from m_cards. For every listed sort type the list is
        /// filtered by job, drops cards of CardFilterType.InDeck, and is sorted. Any other SortType
        /// leaves m_cards unfiltered.
        /// </summary>
        public void OnFilter(SortType sortType, int jobId, bool isInitialize = false)
        {
            m_jobId = jobId;
            m_sortType = sortType;

            m_sortType = sortType;
            m_jobId = jobId;

            JobFilterButton button = view.cardBoxList.filterButtonUI as JobFilterButton;
            button.filteringJobId = m_jobId;
            button.sortType = m_sortType;

            UserSettingsService settingsService = Container.Get<UserSettingsService>();
            settingsService.cardSortTypeTerritoryAssign = (int)m_sortType;
            settingsService.cardFilterJobIdTerritoryAssign = m_jobId;

            Card[] filtered = m_cards;

            //＜フィルタ＞デッキのカードは表示しない
            CardFilter filter = CardFilter.Create(m_cards);

            switch (m_sortType)
            {


                case SortType.LEVEL:
                filtered = filter
                    .In(CardFilterType.None, m_jobId)
                    .Out(CardFilterType.InDeck, JobId.NONE)
                    .SortByLevel(false)
                    .ToArray();
                break;

                case SortType.RARITY:
                    filtered = filter
                        .In(CardFilterType.None, m_jobId)
                        .Out(CardFilterType.InDeck, JobId.NONE)
                        .SortByRarity(false)
                        .ToArray();
                    break;

                    case SortType.CARD_SEQ_ID:
                        filtered = filter
                            .In(CardFilterType.None, m_jobId)
                            .Out(CardFilterType.InDeck, JobId.NONE)
                            .SortByCardSeqId(false)
                            .ToArray();
                    break;

                    case SortType.ASSIGN:
                        filtered = filter
                            .In(CardFilterType.None, m_jobId)
                            .Out(CardFilterType.InDeck, JobId.NONE)
                            .SortByAssign()
                            .ToArray();
                    break;
            }

            // Only the first call initializes the list, and AssignInit seeds m_assigns from the
            // event state only on that call.
            if (isInitialize) {
                view.cardBoxList.Initialize();
            }
            view.cardBoxList.Refresh(filtered);

            AssignInit(isInitialize);
            iconStatus();
        }

        /// <summary>
        /// Icons of unassigned cards are enabled with the assign mark cleared. Assigned ones are
        /// disabled with the mark set. Icons without an Event16122801cardicon component only get
        /// the button state.
        /// </summary>
        void iconStatus() {
            CardBoxIcon[] ic = view.cardBoxList.icons;
            foreach(CardBoxIcon c in ic) {
                if (!c.card.assigned) {
                    c.button.interactable = true;
                    Event16122801cardicon fmic = c.GetComponent<Event16122801cardicon>();
                    if (fmic != null)
                    {
                        fmic.setAssignIcon(false);
                    }
                } else {
                    c.button.interactable = false;
                    Event16122801cardicon fmic = c.GetComponent<Event16122801cardicon>();
                    if (fmic != null)
                    {
                        fmic.setAssignIcon(true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets both flags of every card in m_cards with this id to the opposite of isInteractable.
        /// The default (false) marks the card assigned; true frees it.
        /// </summary>
        void iconStatusSeqID(long _seqID , bool isInteractable = false) {
            foreach (Card tmpCard in m_cards) {
                if (tmpCard.cardSeqId == _seqID) {
                    tmpCard.isEventAssign = !isInteractable;
                    tmpCard.assigned = !isInteractable;
                }

            }
        }
    
        /// <summary>
        /// Applies each pending unflag once and then clears it; an m_removeSeqID of 0 means none is
        /// pending. The icon refresh runs afterwards.
        /// </summary>
        void setIconStatus(){
            if (m_removeSeqID != 0){
                iconStatusSeqID(m_removeSeqID, true);
                m_removeSeqID = 0;
            }

            if (m_AllremoveSeqID != null) {
                foreach (long removeSeqID in m_AllremoveSeqID) {
                    iconStatusSeqID(removeSeqID, true);
                }
                m_AllremoveSeqID = null;
            }

            iconStatus();
        }

        /// <summary>
        /// True once m_assigns has as many entries as there are slots; a null array always leaves
        /// room.
        /// </summary>
        bool isLimitOver() {
            if (m_assigns != null) {
                if (m_assigns.Length >= view.ac.Length) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enabled when at least one id is assigned and disabled when m_assigns is null.
        /// </summary>
        void setAllRemoveButtonStatus() {
            if (m_assigns != null) {
                if (m_assigns.Length >= 1) {
                    view.AllRemoveButton.interactable = true;
                }
            } else {
                view.AllRemoveButton.interactable = false;
            }
        }

        /// <summary>
        /// Keeps m_isButtonClick true for 0.8 s, during which every guarded handler returns early.
        /// </summary>
        IEnumerator ButtonClickTimer()
        {
            m_isButtonClick = true;

             yield return new WaitForSeconds(0.8f);

            m_isButtonClick = false;
        }

        void setIsButtonClick() {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        JsonDictionary m_event_16122801;
        Card[] m_cards;
        JsonCollection m_cardsInfo;
        int m_jobId;
        UserSettingsService m_setting;
        SortType m_sortType;
        /// <summary>
        /// Assigned card sequence ids in slot order; null when nothing is assigned.
        /// </summary>
        long[] m_assigns;
        /// <summary>
        /// Id freed by a single removal, waiting for setIconStatus; 0 when none.
        /// </summary>
        long m_removeSeqID;
        /// <summary>
        /// Ids freed by an all-remove, waiting for setIconStatus; null when none.
        /// </summary>
        long[] m_AllremoveSeqID;
        /// popup二度押し防止
        public bool m_isButtonClick = false;
    }
}
