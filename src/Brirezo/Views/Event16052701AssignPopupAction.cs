/*
 * Runs the event's assignment popup, where the player picks cards from a filtered card box into a
 * fixed row of slots and every change is sent to the server as the full ordered list of
 * card_seq_id values. On load it fetches the event data, then the whole card box, then wires the
 * buttons and applies the saved sort and job filter, which fills the slots. Each add or removal
 * first updates m_assigns and the card flags locally. Assign then posts the list, fetches the
 * event data again and redraws through AssignInit.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Views.Event16052701;
using Or.Serialization;

namespace Brirezo.Views
{
    public class Event16052701AssignPopupAction : Action<Event16052701AssignPopupView>
    {
        /// <summary>
        /// Latest event data from the Get command; AssignInit reads its "cards" entry to build the
        /// slot cards.
        /// </summary>
        private JsonDictionary m_event_16052701;
        /// <summary>
        /// Card models built once from the whole card box; the icon state and the assigned flags
        /// are kept on these objects.
        /// </summary>
        private Card[] m_cards;
        /// <summary>
        /// Holds the card box result first, then AssignInit overwrites it with the event's "cards"
        /// collection.
        /// </summary>
        private JsonCollection m_cardsInfo;
        private int m_jobId;
        private UserSettingsService m_setting;
        private SortType m_sortType;
        private SortType[] m_sortTypes =
        {
            SortType.LEVEL,
            SortType.RARITY,
            SortType.CARD_SEQ_ID,
            SortType.ASSIGN,
        };
        /// <summary>
        /// Assigned card_seq_id values in slot order, so slot i shows entry i; null when nothing is
        /// assigned.
        /// </summary>
        private long[] m_assigns;
        /// <summary>
        /// card_seq_id of a single removal whose box card still has to be freed; 0 means none is
        /// pending.
        /// </summary>
        private long m_removeSeqID;
        /// <summary>
        /// Ids from before an all-remove, kept so setIconStatus can free those box cards after the
        /// server accepts.
        /// </summary>
        private long[] m_AllremoveSeqID;

        public bool m_isButtonClick;
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Get(), response);
            m_event_16052701 = (JsonDictionary) response.result;

            // Stays disabled until AssignInit finds at least one assignment.
            view.AllRemoveButton.interactable = false;
            CardBoxGetCardsAll(false);
            yield break;
        }

        /// <summary>
        /// Redraws the slots from m_assigns, using Card objects built from the event's "cards"
        /// entry, and does nothing if that entry is missing. With isFirst it first seeds m_assigns
        /// from the server list, so only the initial load reads the assignments from the server.
        /// </summary>
        private void AssignInit(bool isFirst = false)
        {
            if (m_event_16052701.ContainsKey("cards"))
            {
                m_cardsInfo = (JsonCollection)m_event_16052701["cards"];
                var cards = ModelHelper.GetArray<Card>(m_cardsInfo);
                if (isFirst && m_cardsInfo != null)
                {
                    
                    var cardsAssigned = new List<JsonDictionary>();
                    cardsAssigned = m_cardsInfo.Select(a => (JsonDictionary)a).ToList();
                    foreach (JsonDictionary card in cardsAssigned)
                    {
                        JsonDictionary cardAssigned = null;
                        cardAssigned = card;
                        if (cardAssigned != null && cardAssigned.ContainsKey("card_seq_id"))
                        {
                            // Appends the id in server order and marks the matching box card as
                            // assigned.
                            setSeqID((long)cardAssigned["card_seq_id"]);
                            iconStatusSeqID((long)cardAssigned["card_seq_id"]);
                            iconStatus();
                        }
                    }
                }

                if (m_assigns != null)
                {
                    
                    var isAssigned = 0;
                    foreach (long seqID in m_assigns)
                    {
                        // FirstOrDefault gives null when the id is not among the event cards, and
                        // the slot then receives null.
                        var card = cards.Where(i => i.cardSeqId == seqID).FirstOrDefault();
                        view.ac[isAssigned].SetAssignCharacter(card);
                        isAssigned++;
                    }

                    // Slots past the assigned count are emptied; with 4 slots and m_assigns [11,
                    // 22], slots 2 and 3 are cleared.
                    if (isAssigned < view.ac.Length)
                    {
                        for (var i = isAssigned; i < view.ac.Length; i++)
                        {
                            view.ac[i].EmptyAssignCharacter();
                        }
                    }
                    dispatcher.BroadcastEvent("OnRefreshAssign", (object)cards);
                }
                else
                {
                    foreach (Event16052701AssignCharacter assignCharacter in view.ac)
                    {
                        assignCharacter.EmptyAssignCharacter();
                    }
                    dispatcher.BroadcastEvent("OnRefreshAssignAllClear");
                }

                // Pending removals reach the box cards only after the redraw, and the all-remove
                // button then follows the new count.
                setIconStatus();
                setAllRemoveButtonStatus();
            }
        }

        /// <summary>
        /// Empties every slot and stores its array position as its index, which OnClickRemoveButton
        /// uses to find the slot's entry in m_assigns. The card box request then answers
        /// asynchronously.
        /// </summary>
        private void CardBoxGetCardsAll(bool flg = false)
        {
            int count = 0;
            foreach (Event16052701AssignCharacter assignCharacter in view.ac)
            {
                assignCharacter.EmptyAssignCharacter();
                assignCharacter.setIndex(count);
                count++;
            }
            engine.rpc.Call(CardBox.GetCardsAll(false), OnRpcCardBoxGetCardsAll);
        }

        private void OnRpcCardBoxGetCardsAll(JsonObject result)
        {
            JsonCollection cardInfo = (JsonCollection)result;
            m_cardsInfo = cardInfo;
            SetAssignInitilize();
        }

        /// <summary>
        /// Listeners are added here, so this must run once per popup. The saved filter is applied
        /// with isInitialize true, which also initializes the card list and seeds the slots.
        /// </summary>
        private void SetAssignInitilize()
        {
            SetListener();
            m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);
            m_setting = Or.DI.Container.Get<UserSettingsService>();
            m_sortType = (SortType)m_setting.cardSortTypeTerritoryAssign;
            m_jobId = m_setting.cardFilterJobIdTerritoryAssign;
            view.assignRoot.SetActive(true);
            OnFilter(m_sortType, m_jobId, true);
        }

        private void SetListener()
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf(null));
            view.AllRemoveButton.onClick.AddListener(OnClickAllremove);
            view.cardBoxList.ClickIconEvent += icon => OnClickCardBoxIcon(icon);
            view.cardBoxList.ClickFilterButtonEvent += button => OnClickFilterButton();
            foreach (Event16052701AssignCharacter assignCharacter in view.ac)
            {
                var button = assignCharacter.gameObject;
                // Each remove button passes its slot's GameObject, from which the handler reads
                // the slot index.
                assignCharacter.removeButton.OnClickAsObservable().Subscribe(_ => OnClickRemoveButton(button));
            }
        }

        /// <summary>
        /// If the tapped slot holds the only card, the server is asked to clear everything;
        /// otherwise the slot's id is dropped and the shorter list is sent.
        /// </summary>
        private void OnClickRemoveButton(GameObject button)
        {
            if (m_isButtonClick)
                return;

            // The lock starts before the checks below, so a tap that is ignored still blocks other
            // taps for 0.8 s.
            setIsButtonClick();

            var ac = button.GetComponent<Event16052701AssignCharacter>();
            if (m_assigns == null || ac.getIndex() >= m_assigns.Length || ac.card == null
                || m_assigns[ac.getIndex()] != ac.card.cardSeqId)
                return;
            ac.removeButton.interactable = false;
            ac.card.assigned = false;
            ac.card.isEventAssign = false;
            // The slot was checked above to map to this card's entry in m_assigns.
            m_removeSeqID = m_assigns[ac.getIndex()];
            if (m_assigns != null)
            {
                if (m_assigns.Length == 1)
                {
                    // m_assigns is cleared only when this all-remove request succeeds.
                    StartCoroutine(Assign(true));
                    
                }
                else
                {
                    var changeAssigns = new long[m_assigns.Length - 1];
                    var count = 0;
                    // Zero marks the removed slot so that the copy skips it: [11, 22, 33] with
                    // slot 1 becomes [11, 0, 33], then [11, 33].
                    m_assigns[ac.getIndex()] = 0;
                    foreach (long assign in m_assigns)
                    {
                        if (assign == 0)
                            continue;

                        changeAssigns[count] = assign;
                        count++;
                    }
                    m_assigns = null;
                    m_assigns = changeAssigns;
                    StartCoroutine(Assign(false));
                }
            }
            // Frees the box card at once; setIconStatus repeats this after the server reply and
            // then clears m_removeSeqID.
            iconStatusSeqID(m_removeSeqID, true);
        }

        /// <summary>
        /// The slot limit is checked before the tap lock, so a tap while all slots are full does
        /// not start the lock.
        /// </summary>
        private void OnClickCardBoxIcon(CardBoxIcon icon)
        {
            if (isLimitOver())
                return;
            if (m_isButtonClick)
                return;

            setIsButtonClick();
            icon.button.interactable = false;
            icon.card.isEventAssign = true;
            icon.card.assigned = true;
            var iconStatus = icon.GetComponent<Event16052701cardicon>();
            if (iconStatus != null)
            {
                iconStatus.setAssignIcon(true);
            }
            setSeqID(icon.card.cardSeqId);
            StartCoroutine(Assign(false));
        }

        /// <summary>
        /// Appends one id and creates the array on the first add; [11, 22] plus 33 gives [11, 22,
        /// 33].
        /// </summary>
        private void setSeqID(long _seqID)
        {
            if (m_assigns == null)
            {
                m_assigns = new[] { _seqID };
            }
            else
            {
                var assigns = new long[m_assigns.Length + 1];
                var count = 0;
                foreach (var seqID in m_assigns)
                {
                    assigns[count] = seqID;
                    count++;
                }
                assigns[count] = _seqID;
                m_assigns = null;
                m_assigns = new long[assigns.Length];
                m_assigns = assigns;
            }
        }

        private void OnClickAllremove()
        {
            if (m_isButtonClick)
                return;

            setIsButtonClick();
            StartCoroutine(Assign(true));
        }

        /// <summary>
        /// Sends the list, or null for an all-remove. On a true result it fetches the event data
        /// again and calls AssignInit(false), so the slot order comes from m_assigns and not from
        /// the reply. On a false result nothing is redrawn.
        /// </summary>
        private IEnumerator Assign(bool isAllRemove = false)
        {
            var resAssign = engine.rpc.ObtainResponse();
            if (isAllRemove)
            {
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Assign(null), resAssign);
            }
            else
            {
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Assign(m_assigns), resAssign);
            }
            if ((bool)resAssign.result == true)
            {
                RpcService.Response response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Get(), response);
                m_event_16052701 = (JsonDictionary)response.result;
                if (isAllRemove)
                {
                    // The old ids move to m_AllremoveSeqID before m_assigns is cleared, so
                    // setIconStatus can still free those box cards.
                    if (m_assigns != null)
                    {
                        m_AllremoveSeqID = null;
                        m_AllremoveSeqID = new long[m_assigns.Length];
                        m_AllremoveSeqID = m_assigns;
                    }
                    m_assigns = null;
                }
                AssignInit();
            }
        }

        /// <summary>
        /// Opens the shared filter popup with this screen's four sort types and the current sort
        /// and job. Deciding reapplies the filter and plays the tab sound, and cancelling only
        /// closes the popup.
        /// </summary>
        private void OnClickFilterButton()
        {
            if (m_isButtonClick)
                return;

            setIsButtonClick();
            var args = new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_jobId);
            dispatcher.AddPopupAction<CardFilterPopupAction>(
                args,
                added =>
                {
                    var action = dispatcher.GetAction<CardFilterPopupAction>();
                    action.OnDecide += (sortType, filteringJobId) =>
                    {
                        dispatcher.RemoveAction<CardFilterPopupAction>();
                        OnFilter(sortType, filteringJobId);
                        Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
                    };
                    action.OnCancel += () => dispatcher.RemoveAction<CardFilterPopupAction>();
                }
            );
        }

        /// <summary>
        /// Stores the sort and job in the filter button and in the user settings, so the next
        /// opening starts with them, then filters and sorts m_cards. The four cases differ only in
        /// the sort call; any other sort type shows m_cards unfiltered.
        /// </summary>
        public void OnFilter(SortType sortType, int jobId, bool isInitialize = false)
        {
            m_jobId = jobId;
            m_sortType = sortType;
            var filteringUI = view.cardBoxList.filterButtonUI as JobFilterButton;
            m_sortType = sortType;
            m_jobId = jobId;
            filteringUI.filteringJobId = m_jobId;
            filteringUI.sortType = m_sortType;
            var setting = Or.DI.Container.Get<UserSettingsService>();
            setting.cardSortTypeTerritoryAssign = (int)m_sortType;
            setting.cardFilterJobIdTerritoryAssign = m_jobId;
            var filter = CardFilter.Create(m_cards);
            var cards = m_cards;
            switch (m_sortType)
            {
                case SortType.LEVEL:
                    cards = filter
                        .In(CardFilterType.None, m_jobId)
                        .Out(CardFilterType.InDeck, JobId.NONE)
                        .SortByLevel(false)
                        .ToArray();
                    break;
                case SortType.RARITY:
                    cards = filter
                        .In(CardFilterType.None, m_jobId)
                        .Out(CardFilterType.InDeck, JobId.NONE)
                        .SortByRarity(false)
                        .ToArray();
                    break;
                case SortType.CARD_SEQ_ID:
                    cards = filter
                        .In(CardFilterType.None, m_jobId)
                        .Out(CardFilterType.InDeck, JobId.NONE)
                        .SortByCardSeqId(false)
                        .ToArray();
                    break;
                case SortType.ASSIGN:
                    cards = filter
                        .In(CardFilterType.None, m_jobId)
                        .Out(CardFilterType.InDeck, JobId.NONE)
                        .SortByAssign()
                        .ToArray();
                    break;
            }
            // Only the first call initializes the card list, and AssignInit gets the same flag, so
            // only that call seeds m_assigns.
            if (isInitialize)
                view.cardBoxList.Initialize();
            view.cardBoxList.Refresh(cards);
            
            AssignInit(isInitialize);

            iconStatus();
        }

        /// <summary>
        /// An icon can be tapped only while its card is unassigned, and shows the assign mark while
        /// it is assigned. The mark is skipped for icons that lack an Event16052701cardicon.
        /// </summary>
        private void iconStatus()
        {
            var icons = view.cardBoxList.icons;
            foreach (var icon in icons)
            {
                if(!icon.card.assigned)
                {
                    icon.button.interactable = true;
                    var iconStatus = icon.GetComponent<Event16052701cardicon>();
                    if (iconStatus != null)
                    {
                        iconStatus.setAssignIcon(false);
                    }
                }
                else
                {
                    icon.button.interactable = false;
                    var iconStatus = icon.GetComponent<Event16052701cardicon>();
                    if (iconStatus != null)
                    {
                        iconStatus.setAssignIcon(true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears both flags on every box card with this id: true frees the card, false
        /// marks it assigned.
        /// </summary>
        private void iconStatusSeqID(long _seqID, bool isInteractable = false)
        {
            foreach (Card card in m_cards)
            {
                if (card.cardSeqId == _seqID)
                {
                    card.isEventAssign = !isInteractable;
                    card.assigned = !isInteractable;
                }
            }
        }

        /// <summary>
        /// Applies the pending removals once, resets them, then syncs the icons.
        /// </summary>
        private void setIconStatus()
        {
            if(m_removeSeqID != 0)
            {
                iconStatusSeqID(m_removeSeqID, true);
                m_removeSeqID = 0;
            }
            if (m_AllremoveSeqID != null)
            {
                foreach (long seqID in m_AllremoveSeqID)
                {
                    iconStatusSeqID(seqID, true);
                }
                m_AllremoveSeqID = null;
            }
            iconStatus();
        }

        /// <summary>
        /// With 3 slots and 3 ids this returns true, so any further pick is ignored.
        /// </summary>
        private bool isLimitOver()
        {
            if(m_assigns != null && m_assigns.Length >= view.ac.Length)
            {
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Null disables the button and a non-empty list enables it; an empty array leaves it
        /// unchanged.
        /// </summary>
        private void setAllRemoveButtonStatus()
        {
            if(m_assigns != null)
            {
                if(m_assigns.Length >= 1)
                    view.AllRemoveButton.interactable = true;
            }
            else
            {
                view.AllRemoveButton.interactable = false;
            }
        }
        
        /// <summary>
        /// Holds the tap lock for 0.8 s of scaled time.
        /// </summary>
        private IEnumerator ButtonClickTimer()
        {
            m_isButtonClick = true;
            yield return new WaitForSeconds(0.8f);
            m_isButtonClick = false;
        }

        /// <summary>
        /// Every click handler calls this right after it passes the lock check.
        /// </summary>
        private void setIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }
    }
}
