/*
 * Lets the player pick a card from a list sent by the server and open a confirm popup to present
 * it. On load it fetches the list by RPC, shows the present count and selects the first card. It
 * then shows that card's full image, name, job icon and rank stars, and wires the buttons and
 * card-list events. Filtering by job and sorting by name or number rebuild the list from the
 * cached card list and reselect its first card. m_selectCard is the card that both the detail
 * panel and the present button act on.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Or.Serialization;
using UnityEngine;
using UniRx;
using Brirezo.Views.Event2015Xmas;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;

namespace Brirezo.Views
{
    public class Event2015XmasGirlPresentAction : Brirezo.Core.Action<Event2015XmasGirlPresentView>
    {
        /// <summary>
        /// Whole RPC result, holding quantity (the present cards owned) and card_list.
        /// </summary>
        JsonDictionary m_presentCardList;
        /// <summary>
        /// Unfiltered card list from the last fetch, which Filtering always starts from.
        /// </summary>
        JsonCollection m_cardList;
        /// <summary>
        /// Card shown in the detail panel and passed to the confirm popup.
        /// </summary>
        JsonDictionary m_selectCard;
        /// <summary>
        /// Sort choices offered in the filter popup.
        /// </summary>
        SortType[] m_sortTypes = new SortType[] {
            SortType.CARD_NAME,
            SortType.CARD_NO
        };

        SortType m_selectSortType = SortType.CARD_NO;
        /// <summary>
        /// 0 means no job filter, because Filtering returns the full list for it, and that is also
        /// the field's starting value.
        /// </summary>
        int m_selectJobId;
        /// <summary>
        /// Set while a tapped card's details load, so further taps are ignored until LoadCharaInfo
        /// clears it.
        /// </summary>
        bool m_selected;

        public Event2015XmasGirlPresentAction ()
        {
        }

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
        {
            // The list must arrive before anything reads m_presentCardList or m_cardList.
            yield return StartCoroutine(GetSendCardList());
            view.cardBoxList.Initialize ();
            view.presentCount.text = m_presentCardList["quantity"].ToString();
            yield return StartCoroutine(RefreshCardBoxList(m_cardList));
            yield return StartCoroutine (SetCharaInfo ());
            // Listeners are wired only after the first card is selected and shown.
            SetListener();
        }

        IEnumerator GetSendCardList()
        {
            var response = engine.rpc.ObtainResponse ();
            // The coroutine waits for the RPC to finish, and only then are the result and its
            // card_list read.
            yield return engine.rpc.CallWait (Event15121101.GetSendCardList (), response);
            m_presentCardList = (JsonDictionary)response.result;
            m_cardList = (JsonCollection)m_presentCardList["card_list"];
        }

        void SetListener()
        {
            view.presentButton
                .OnClickAsObservable ()
                .Subscribe(_ => OnClickPresentButton());
            view.topButton
                .OnClickAsObservable ()
                .Subscribe(_ => dispatcher.MoveAction<Event2015XmasAction>());
            view.cardBoxList.ClickIconEvent += icon => OnClickCardIcon (icon);
            view.cardBoxList.ClickFilterButtonEvent += button => OnClickFilterButton ();
        }

        void OnClickCardIcon(AlreadyGift icon)
        {
            if (m_selected) {
                return;
            }

            m_selected = true;
            m_selectCard = icon.card;
            view.cardBoxList.Select ((int)m_selectCard["card_id"]);
            StartCoroutine (LoadCharaInfo ());
        }

        void OnClickPresentButton()
        {
            var args = new Event2015XmasGirlPresentConfirmAction.Args (m_selectCard);
            dispatcher.AddPopupAction<Event2015XmasGirlPresentConfirmAction> (args);
        }

        /// <summary>
        /// Refetches the list behind a loading modal, then reapplies the stored sort and job filter
        /// so the new list keeps the current settings.
        /// </summary>
        IEnumerator PresentAndCharaUpdate()
        {
            Container.Get<ModalService> ().OpenLoading ();
            yield return StartCoroutine (GetSendCardList());
            yield return StartCoroutine (OnFilter (m_selectSortType, m_selectJobId));
            Container.Get<ModalService> ().CloseLoading ();
        }

        IEnumerator RefreshCardBoxList(JsonCollection cards)
        {
            view.cardBoxList.Refresh (cards, null);
            // cards must hold at least one card, because its first card becomes the selection.
            m_selectCard = (JsonDictionary)cards [0];
            view.cardBoxList.Select ((int)m_selectCard ["card_id"]);
            yield return StartCoroutine (SetCharaInfo ());
        }

        IEnumerator LoadCharaInfo()
        {
            Container.Get<ModalService> ().OpenLoading ();
            yield return StartCoroutine (SetCharaInfo ());
            // m_selected is cleared only once the details have loaded, so taps stay blocked until
            // then.
            m_selected = false;
            Container.Get<ModalService> ().CloseLoading ();
        }

        IEnumerator SetCharaInfo ()
        {
            // The full image is loaded as a bundle sprite, and RequestWait lets the callback
            // assign it before the texts and stars change.
            var r = new ParallelRequest();
            r.LoadBundleAssetAsync<Sprite>(
                ImageHelper.GetCharaFullPath((int)m_selectCard["card_id"]), (string path, Sprite s) => {
                    view.charaImg.sprite = s;
                });
            yield return r.RequestWait();
            view.charaName.text = (string)m_selectCard ["card_name"];
            view.jobIcon.selectedKey = m_selectCard ["job_id"].ToString();
            for (int i = 0; i < view.stars.Length; i++) {
                // Stars up to base_job_rank turn on. For example, rank 3 with five stars sets
                // indices 0–2 to "on" and 3–4 to "off".
                if (i + 1 <= (int)m_selectCard ["base_job_rank"]) {
                    view.stars [i].selectedKey = "on";
                } else {
                    view.stars [i].selectedKey = "off";
                }
            }

            // 所持枚数プレゼントカードが 1 枚以上、かつ is_send が false だったら押せる
            if (((int)m_presentCardList["quantity"]) > 0 && !(bool)m_selectCard["is_send"]) {
                view.presentButton.interactable = true;
            } else {
                view.presentButton.interactable = false;
            }
        }

        void OnClickFilterButton()
        {
            var args = new CardFilterPopupAction.Args (m_sortTypes, m_selectSortType, m_selectJobId);
            // The callback receives the new popup. Decide and cancel both remove it, but only
            // decide reapplies the filter and sort with the chosen values.
            dispatcher.AddPopupAction<CardFilterPopupAction> (args, action => {
                CardFilterPopupAction a = action as CardFilterPopupAction;
                a.OnDecide += (sortType, filteringJobId) => {
                    dispatcher.RemoveAction (a);
                    StartCoroutine (OnFilter (sortType, filteringJobId));
                };
                a.OnCancel += () => {
                    dispatcher.RemoveAction (a);
                };
            });
        }

        IEnumerator OnFilter(SortType sortType, int filteringJobId)
        {
            m_selectSortType = sortType;
            m_selectJobId = filteringJobId;
            // The new settings are stored before the rebuild, because Sorting and the filter
            // button read them from the fields.
            yield return StartCoroutine (ValidateCardBox ());

        }

        IEnumerator ValidateCardBox()
        {
            var filterd = Filtering();
            var sorted = Sorting(filterd);
            yield return StartCoroutine(RefreshCardBoxList (sorted));
        }

        JsonCollection Filtering()
        {
            // Job id 0 returns the cached collection itself rather than a copy, and Sorting then
            // builds a new collection from it.
            if (m_selectJobId == 0) {
                return m_cardList;
            }
            var result = new JsonCollection(null);
            // Only cards whose job_id equals the chosen job are kept, in their original order.
            foreach(var i in m_cardList.Where(i => (int)i.dictionary["job_id"] == m_selectJobId).ToList())
            {
                var card = i.dictionary;
                result.AddObject(card);
            }
            return result;
        }

        JsonCollection Sorting(JsonCollection list)
        {
            var result = new JsonCollection(null);
            // ソート
            // 並び替えタイプ項目
            if (m_selectSortType == SortType.CARD_NAME) {
                // Only the sort keys are ordered, ascending, and cards are then looked up by key
                // to build the result.
                var q = new List<string>();
                foreach (JsonDictionary i in list) {
                    q.Add((string)i ["card_name"]);
                }
                q = q.OrderBy(i => i).ToList();

                foreach (string name in q) {
                    // Each card is found again by its name; a card already added is skipped, so
                    // two cards that share a name are both listed.
                    result.AddObject (list.Where (i => (string)i ["card_name"] == name && !result.Contains (i)).FirstOrDefault ());
                }
            } else {
                var q = new List<int>();
                foreach (JsonDictionary i in list) {
                    q.Add((int)i ["card_no"]);
                }
                q = q.OrderBy(i => i).ToList();

                foreach (int no in q) {
                    // The same applies to card_no: cards with the same number are each listed
                    // once.
                    result.AddObject (list.Where (i => (int)i ["card_no"] == no && !result.Contains (i)).FirstOrDefault ());
                }
            }
            // 絞り込みタイプ項目
            view.cardBoxList.filterButtonUI.GetComponent<JobFilterButton> ().filteringJobId = m_selectJobId;
            // Together with the line above, this keeps the filter button's job and sort state in
            // step with the list just built.
            view.cardBoxList.filterButtonUI.GetComponent<JobFilterButton> ().sortType = m_selectSortType;
            return result;
        }
    }
}
