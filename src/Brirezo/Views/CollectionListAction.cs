/*
 * Drives the card collection screen. On load it fetches the shelves by RPC, shows the special and
 * collabo tabs only when the player owns cards on those shelves, then fetches the cards for the
 * selected shelf and lays them out in pages of nine. The three CollectionListPage objects in the
 * rotating slider content are reused: SetPages sets the current page and its wrap-around
 * neighbours, and the slider, the pager and the detail popup all route back into SetPages.
 * Choosing a staff tab sets m_ex and reloads the range, pager and pages. Cards whose new flag is
 * cleared are queued and sent to the server when the detail popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Core;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Components.UI;
using UniLinq;
using UniRx;

namespace Brirezo.Views
{
    public class CollectionListAction : Brirezo.Core.Action<CollectionListView>
    {
        /// <summary>
        /// Card number range of the selected shelf, taken from its begin_card_no and end_card_no.
        /// </summary>
        int _beginCardNo;
        int _endCardNo;
        /// <summary>
        /// Number of nine-card pages, used by the pager and as the modulus for neighbour
        /// wrap-around.
        /// </summary>
        int _pageMaxCount;
        /// <summary>
        /// Cards of the current shelf keyed by card number as a string, shared with every page's
        /// data source.
        /// </summary>
        Or.Serialization.JsonDictionary _cards;
        /// <summary>
        /// Card ids whose new flag was cleared on screen, sent in one ResetNew call when the detail
        /// popup closes.
        /// </summary>
        List<int> _resetNews = new List<int>();
        /// <summary>
        /// Selected shelf type, compared with each shelf's "extra" value and cast to STAFF_TYPE; it
        /// starts at 0.
        /// </summary>
        int m_ex;
        Or.Serialization.JsonCollection m_shelfs;

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(
                CardBook.GetShelfs(),
                response
            );
            // SetButtonView receives the collection directly because m_shelfs is stored only on
            // the next line.
            yield return StartCoroutine(SetButtonView(response.result.collection));
            m_shelfs = response.result.collection;

            //最初は初期画面にする
            var shelf = m_shelfs.Where(i => {return (int)i.dictionary["extra"] == 0;}).FirstOrDefault();
            _beginCardNo = (int)shelf["begin_card_no"];
            _endCardNo = (int)shelf["end_card_no"];
            // The page count comes from the end number alone, because pages number cards from 1;
            // with end_card_no 100 this gives ceil(100/9) = 12 pages.
            _pageMaxCount = Mathf.CeilToInt((_endCardNo) / 9f);

            // Cards must be loaded before SetupView builds the pager and pages from _cards and
            // _pageMaxCount.
            yield return StartCoroutine(GetCards());
            yield return StartCoroutine(ChangeButtons());

            // Each tab passes its STAFF_TYPE value, which becomes m_ex and selects the shelf with
            // the same "extra".
            view.staffButton.OnClickAsObservable().Subscribe(_ => OnClickStaffButton((int)STAFF_TYPE.STAFF));
            view.exStaffButton.OnClickAsObservable().Subscribe(_ => OnClickStaffButton((int)STAFF_TYPE.EX_STAFF));
            view.specialStaffButton.OnClickAsObservable().Subscribe(_ => OnClickStaffButton((int)STAFF_TYPE.SPECIAL_STAFF));
            view.collaboStaffButton.OnClickAsObservable().Subscribe(_ => OnClickStaffButton((int)STAFF_TYPE.COLLABO_STAFF));

            SetupView();
        }
        IEnumerator SetButtonView(Or.Serialization.JsonCollection shelfs)
        {
            bool specialOpened = false;
            bool collaboOpened = false;

            //特殊スタッフと協力スタッフの解放状況を調べる
            foreach (Or.Serialization.JsonDictionary shelf in shelfs)
            {
                // The loop stops at the first shelf without "extra", so shelves after it are not
                // checked.
                if ( ! shelf.ContainsKey("extra"))
                {
                    break;
                }

                // "2" and "3" match SPECIAL_STAFF and COLLABO_STAFF; a tab opens when that shelf's
                // has_count is above 0, and a later shelf with the same extra overrides an earlier
                // one.
                switch (shelf["extra"].ToString())
                {
                    case "2":
                        specialOpened = (int)shelf["has_count"] > 0;
                        break;
                    case "3":
                        collaboOpened = (int)shelf["has_count"] > 0;
                        break;
                    default:
                        break;
                }
            }

            // The staff and EX groups are shown unconditionally.
            view.buttonGroup.SetActive(true);
            view.exButtonGroup.SetActive(true);
            view.specialButtonGroup.SetActive(specialOpened);
            view.collaboButtonGroup.SetActive(collaboOpened);

            yield break;
        }
        IEnumerator GetCards()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(
                CardBook.GetCards(_beginCardNo, _endCardNo, m_ex),
                response
            );
            // The whole result replaces _cards, keyed by card number string as the pages expect.
            _cards = (Or.Serialization.JsonDictionary) response.result;
        }
        void SetupView()
        {
            // The pager must exist before the pages are filled; both read _pageMaxCount.
            SetupPager();
            StartCoroutine(SetupPages());

            // 図書館に戻る
            view.backButton.onClick.AddListener(() => dispatcher.MoveAction<LibraryAction>());
            view.questBookButton.onClick.AddListener(() => dispatcher.MoveAction<QuestBookAction>(new QuestBookAction.Args(null)));

            // Slides finished through the rotating content re-centre the pages via OnSlided.
            view.flexSliderContent.ChangedEvent += OnSlided;
        }
        void SetupPager()
        {
            // Unity defers Destroy until the end of the frame, so the old buttons disappear after
            // the new ones are added.
            foreach (var button in view.pager.GetComponentsInChildren<CollectionPageButton>())
            {
                Destroy(button.gameObject);
            }

            for (var i = 0; i < _pageMaxCount; i++)
            {
                AddPageButton(i);
            }
        }
        void AddPageButton(int index)
        {
            var container = Instantiate(view.CollectionPageButton);
            // Labels are one-based, while the captured index stays zero-based for
            // OnClickedPageButton.
            container.GetComponent<CollectionPageButton>().pageNumber.number = index + 1;
            container.transform.SetParent(view.pager.transform);
            container.GetComponent<CollectionPageButton>().button.onClick.AddListener(() => OnClickedPageButton(index));
        }
        void OnClickedPageButton(int index)
        {
            // Clicks during a slide animation are ignored so the page assignments cannot race the
            // rotation.
            if (view.flexSlider.isAnimating) return;

            var currentIndex = view.flexSliderContent.current.GetComponent<CollectionListPage>().pageIndex;
            // The target index is written into the neighbour page before sliding, so any page can
            // be reached in one slide; from page 2, clicking 7 fills next with 7, Next() slides,
            // and OnSlided then sets 6 and 8 around it. Clicking the current page does nothing.
            if (index < currentIndex)
            {
                view.flexSliderContent.previous.GetComponent<CollectionListPage>().pageIndex = index;
                view.flexSlider.Previous();
            }
            else if (index > currentIndex)
            {
                view.flexSliderContent.next.GetComponent<CollectionListPage>().pageIndex = index;
                view.flexSlider.Next();
            }
        }
        IEnumerator SetupPages()
        {
            SetupPage(view.flexSliderContent.previous.GetComponent<CollectionListPage>());
            SetupPage(view.flexSliderContent.current.GetComponent<CollectionListPage>());
            SetupPage(view.flexSliderContent.next.GetComponent<CollectionListPage>());
            // The view starts on page 0, whose previous neighbour wraps to the last page.
            SetPages(0);
            yield break;
        }
        /// <summary>
        /// Set by the first SetupPage call, so only the first page takes the plain subscribe
        /// branch.
        /// </summary>
        bool m_initialized;
        void SetupPage(CollectionListPage page)
        {
            page.dataSource = new CollectionListPage.DataSource(_beginCardNo, _endCardNo, _cards, m_ex);
            if (! m_initialized)
            {
                m_initialized = true;
                page.ClickedEvent += OnClickedListItem;
            }
            else
            {
                // Removing a handler that is not subscribed is a no-op in C#, so each page ends up
                // with exactly one handler even after repeated reloads.
                page.ClickedEvent -= OnClickedListItem;
                page.ClickedEvent += OnClickedListItem;
            }
        }
        void OnClickedListItem(Or.Serialization.JsonObject card)
        {
            // The new flag is cleared before the popup opens, so the opened card is queued for
            // reset.
            AddResetNew((Or.Serialization.JsonDictionary) card);
            dispatcher.AddPopupAction<CollectionDetailAction>(
                new CollectionDetailAction.Args(_cards, (int) card["card_no"]),
                _ =>
                {
                    // These handlers are attached in the callback after the popup action exists,
                    // so GetAction can find it.
                    dispatcher.GetAction<CollectionDetailAction>().ChangedEvent += OnSelectedCardChanged;
                    dispatcher.GetAction<CollectionDetailAction>().RemovedActionEvent += __ => OnClosedDetail();
                }
            );
        }
        void OnClosedDetail()
        {
            // An empty queue sends nothing.
            if (_resetNews.Count > 0)
            {
                engine.rpc.Call(CardBook.ResetNew(_resetNews.ToArray()));
            }
        }
        void OnSlided(FlexSliderRotationContent content, bool direction)
        {
            // The new current page's index becomes the centre, and SetPages recomputes both
            // neighbours, so the direction is not needed.
            SetPages(content.current.GetComponent<CollectionListPage>().pageIndex);
        }
        void OnSelectedCardChanged(int selectedCardNo)
        {
            // This is the zero-based page holding the card; with _beginCardNo 1 and card 20,
            // (20-1)/9 = 2, which shows cards 19 to 27.
            SetPages((selectedCardNo - _beginCardNo) / 9);
            AddResetNew((Or.Serialization.JsonDictionary) _cards[selectedCardNo.ToString()]);
        }
        /// <summary>
        /// Each assignment rebuilds that page's cells. _pageMaxCount must be above 0 because it is
        /// the modulus. With 12 pages, current 0 gives next 1 and previous (12+0-1)%12 = 11, and
        /// current 11 gives next 0.
        /// </summary>
        void SetPages(int currentPageIndex)
        {
            view.flexSliderContent.current.GetComponent<CollectionListPage>().pageIndex = currentPageIndex;
            var nextPageIndex = (currentPageIndex+1) % _pageMaxCount;
            view.flexSliderContent.next.GetComponent<CollectionListPage>().pageIndex = nextPageIndex;
            var previuosPageIndex = (_pageMaxCount + currentPageIndex-1) % _pageMaxCount;
            view.flexSliderContent.previous.GetComponent<CollectionListPage>().pageIndex = previuosPageIndex;
        }
        void AddResetNew(Or.Serialization.JsonDictionary card)
        {
            // Only cards still flagged act, so a card is never queued twice. Its flag is zeroed in
            // the shared _cards data, so pages rebuilt later show no new icon either.
            if ((int) card["new"] != 0)
            {
                card["new"] = new Or.Serialization.JsonObject(0);
                // Only the current page is updated directly; the neighbours pick up the change
                // when rebuilt.
                view.flexSliderContent.current.GetComponent<CollectionListPage>().ResetNew((int) card["card_no"]);
                _resetNews.Add((int) card["card_id"]);
            }
        }

        void OnViewAdd()
        {
            // OnViewAdd and OnBgmPlayerClose both start the same my-page background music.
            var soundService = Container.Get<SoundService>();
            soundService.Bgm.PlayMypageBGM();
        }

        void OnBgmPlayerClose()
        {
            var soundService = Container.Get<SoundService>();
            soundService.Bgm.PlayMypageBGM();
        }

        void OnViewRemove()
        {
        }

        public void OnGlobalItemUsed(int eventType)
        {
            // Only event type 7 reloads the current shelf's cards.
            if (eventType == 7)
            {
                StartCoroutine(LoadCards());
            }
        }

        /// <summary>
        /// Reloads everything that depends on the selected shelf, behind a loading modal. The range
        /// and page count are reset from the shelf whose extra equals m_ex, then cards, pager,
        /// pages and tab buttons are rebuilt in that order.
        /// </summary>
        IEnumerator LoadCards()
        {
            Container.Get<ModalService>().OpenLoading();
            var shelf = m_shelfs.Where(i => {return (int)i.dictionary["extra"] == m_ex;}).FirstOrDefault();
            _beginCardNo = (int)shelf.dictionary["begin_card_no"];
            _endCardNo = (int)shelf.dictionary["end_card_no"];
            _pageMaxCount = Mathf.CeilToInt((_endCardNo) / 9f);

            yield return StartCoroutine(GetCards());
            SetupPager();
            yield return StartCoroutine(SetupPages());
            yield return StartCoroutine(ChangeButtons());
            Container.Get<ModalService>().CloseLoading(false);
        }
        void OnClickStaffButton(int ex)
        {
            // m_ex must be set before LoadCards, which uses it to choose the shelf and the cards
            // request.
            m_ex = ex;
            StartCoroutine(LoadCards());
        }
        IEnumerator ChangeButtons()
        {
            // For the selected type the "select" highlight is shown and its own button hidden,
            // while every other tab shows its button. A value outside 0 to 3 leaves the tabs
            // unchanged.
            switch ((STAFF_TYPE) m_ex)
            {
                case STAFF_TYPE.STAFF:
                    view.selectStaffButton.SetActive(true);
                    view.staffButton.gameObject.SetActive(false);
                    view.selectExStaffButton.SetActive(false);
                    view.exStaffButton.gameObject.SetActive(true);
                    view.selectSpecialStaffButton.SetActive(false);
                    view.specialStaffButton.gameObject.SetActive(true);
                    view.selectCollaboStaffButton.SetActive(false);
                    view.collaboStaffButton.gameObject.SetActive(true);
                    break;
                case STAFF_TYPE.EX_STAFF:
                    view.selectStaffButton.SetActive(false);
                    view.staffButton.gameObject.SetActive(true);
                    view.selectExStaffButton.SetActive(true);
                    view.exStaffButton.gameObject.SetActive(false);
                    view.selectSpecialStaffButton.SetActive(false);
                    view.specialStaffButton.gameObject.SetActive(true);
                    view.selectCollaboStaffButton.SetActive(false);
                    view.collaboStaffButton.gameObject.SetActive(true);
                    break;
                case STAFF_TYPE.SPECIAL_STAFF:
                    view.selectStaffButton.SetActive(false);
                    view.staffButton.gameObject.SetActive(true);
                    view.selectExStaffButton.SetActive(false);
                    view.exStaffButton.gameObject.SetActive(true);
                    view.selectSpecialStaffButton.SetActive(true);
                    view.specialStaffButton.gameObject.SetActive(false);
                    view.selectCollaboStaffButton.SetActive(false);
                    view.collaboStaffButton.gameObject.SetActive(true);
                    break;
                case STAFF_TYPE.COLLABO_STAFF:
                    view.selectStaffButton.SetActive(false);
                    view.staffButton.gameObject.SetActive(true);
                    view.selectExStaffButton.SetActive(false);
                    view.exStaffButton.gameObject.SetActive(true);
                    view.selectSpecialStaffButton.SetActive(false);
                    view.specialStaffButton.gameObject.SetActive(true);
                    view.selectCollaboStaffButton.SetActive(true);
                    view.collaboStaffButton.gameObject.SetActive(false);
                    break;
            }
            yield break;
        }
    }

    /// <summary>
    /// 図鑑の棚の種類（棚の "extra" と同じ値）。特殊スタッフ以上はカード番号を出さない。
    /// </summary>
    public enum STAFF_TYPE
    {
        STAFF = 0,
        EX_STAFF = 1,
        SPECIAL_STAFF = 2,
        COLLABO_STAFF = 3,
    }
}
