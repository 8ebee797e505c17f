/*
 * Drives an all-units screen. It fetches the player's cards from the server, filters and sorts
 * them by a saved job filter and sort type, and shows them in one of two list layouts, all mode or
 * simple mode, beside tab sub-actions that display the selected card. OnViewLoad must run first:
 * it registers the tabs, the bulk-layoff action and the menu, wires the buttons and events,
 * fetches the cards, and then calls SetCardList. SetCardList is the one path that stores the full
 * list, derives the displayed list, refreshes the active layout and picks a selection; removals,
 * filter changes and the global refresh handlers all go back through it. A bulk-layoff mode reuses
 * the all-mode list so icon clicks assign cards to the layoff action instead of selecting them.
 */
using System.Collections;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views.AllUnit;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Purchasing;
using Or;
using Or.DI;
using Brirezo.Types;
using System.Collections.Generic;
using System.Linq;
using Or.Serialization;
using Brirezo.Net;
using DI = Or.DI;

namespace Brirezo.Views {
    /// <summary>
    /// The view is typed as AllUnitView, and view.allMode and view.simpleMode are the two list
    /// layouts this action switches between.
    /// </summary>
    public class AllUnitAction : Action<AllUnitView> {
        /// <summary>
        /// Reaches OnViewLoad through the load event; a selectedCardSeqId of 0 or less means no
        /// card is preselected, because a lookup only happens for positive ids.
        /// </summary>
        public class Args : ActionArgs {
            public long selectedCardSeqId;
            //**********************************************************************
            // Constructor
            //**********************************************************************

            public Args(long selectedCardSeqId) {
                this.selectedCardSeqId = selectedCardSeqId;
            }
        }

        /// <summary>
        /// These signatures match the handlers OnRemovedCards and OnUpdatedCard below.
        /// </summary>
        public delegate void OnRemovedCardsDelegate(Card[] removedCards);
        public delegate void OnUpdatedCardDelegate(Card updatedCard);

        /// <summary>
        /// Assigned in the AllUnitMenuAction callback during OnViewLoad; tab buttons, header and
        /// class-up button are read from it, so every handler that touches it expects loading to
        /// have finished.
        /// </summary>
        public AllUnitMenuView menu { get; private set; }



        /// <summary>
        /// The initial value is replaced from user settings in OnViewLoad.
        /// </summary>
        SortType m_selectedSortType = SortType.CARD_SEQ_ID;
        /// <summary>
        /// These are the sort options handed to the filter popup.
        /// </summary>
        static readonly SortType[] SORT_TYPES = new SortType[] { SortType.LEVEL, SortType.RARITY, SortType.CARD_SEQ_ID, SortType.ASSIGN };

        /// <summary>
        /// Filled in registration order (info, equip, class-up) because each AddActionWait is
        /// awaited in turn; index i is paired with menu.tabButtons[i] in OnClickTabButton,
        /// activeTab and ShowTabs.
        /// </summary>
        List<Action> m_tabs = new List<Action>();
        /// <summary>
        /// This is the unfiltered list last passed to SetCardList; removals and filter changes are
        /// rebuilt from it.
        /// </summary>
        Card[] m_allCards;
        /// <summary>
        /// This is the filtered and sorted subset on screen; both layouts refresh from it.
        /// </summary>
        Card[] m_cards;
        Card m_selectedCard;
        /// <summary>
        /// True while bulk layoff is shown: icon clicks then assign instead of select, and
        /// SetCardList skips card selection.
        /// </summary>
        bool m_showBulkLayoff;
        /// <summary>
        /// Sort and filter changes are written here and persisted by Save when the view is removed.
        /// </summary>
        UserSettingsService m_setting;
        JobId m_selectedJobId;



        AllUnitBulkLayoffAction m_bulkLayoffAction;


        /// <summary>
        /// The awaits run in order: tabs, then bulk layoff, then menu, then the card fetch, so menu
        /// and m_tabs exist before any button subscription uses them.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            var args = eventData.args as Args;

            m_setting = DI.Container.Get<UserSettingsService>();
            m_selectedSortType = (SortType)m_setting.cardSortTypeAllUnit;
            m_selectedJobId = (JobId)m_setting.cardFilterJobIdAllUnit;
            // Each tab is hidden and hooked to removal and update events by OnAddedTabAction.
            yield return dispatcher.AddActionWait<AllUnitInfoTabAction>(null, OnAddedTabAction);
            yield return dispatcher.AddActionWait<AllUnitEquipTabActoin>(null, OnAddedTabAction);
            yield return dispatcher.AddActionWait<AllUnitClassupTabAction>(null, OnAddedTabAction);

            // Bulk layoff starts hidden; its events report executed layoffs, request
            // auto-selection, and ask for the auto-select button state to be rechecked.
            yield return dispatcher.AddActionWait<AllUnitBulkLayoffAction>(null, (Action action) => {
                m_bulkLayoffAction = action as AllUnitBulkLayoffAction;
                m_bulkLayoffAction.gameObject.SetActive(false);
                m_bulkLayoffAction.RemovedCardsEvent += OnExecutedBulkLayoff;
                m_bulkLayoffAction.autoSelectEvent += BulkLayoff_AutoSelect;
                m_bulkLayoffAction.CheckAutoSelectButtonEvent += BulkLayoff_AutoSelectButtonEnable;
            });

            yield return dispatcher.AddActionWait<AllUnitMenuAction>(null, (Action action) => {
                menu = action.view as AllUnitMenuView;
            });
            // Toggles notify on both on and off; OnClickTabButton ignores the off notification.
            foreach (var tabButton in menu.tabButtons) {
                tabButton.OnValueChangedAsObservable().Subscribe(OnClickTabButton);
            }

            // Only the all-mode list is initialized here, while both lists send icon clicks to
            // OnClickCardIcon.
            view.allMode.cardBoxList.Initialize();
            view.allMode.cardBoxList.ClickIconEvent += OnClickCardIcon;
            view.allMode.cardBoxList.ClickFilterButtonEvent += OnClickFilterButton;
            view.allMode.simpleButton.OnClickAsObservable().Subscribe(_ => OnClickSimpleButton());
            view.allMode.bulkLayoffButton.OnClickAsObservable().Subscribe(_ => OnClickBulkLayoffButton());

            view.simpleMode.cardBoxList.ClickIconEvent += OnClickCardIcon;
            view.simpleMode.allButton.OnClickAsObservable().Subscribe(_ => OnClickAllButton());

            menu.header.leftButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
            menu.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());

            // These engine.userSettings values are the ones in effect unless the tutorial branch
            // below overrides them.
            m_selectedSortType = (SortType)engine.userSettings.cardSortTypeAllUnit;
            m_selectedJobId = (JobId)engine.userSettings.cardFilterJobIdAllUnit;
            // The coroutine waits for the full card list before building the screen.
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(CardBox.GetCardsAll(), response);
            var cards = ModelHelper.GetArray<Card>(response.result);

            Card initCard = null;
            // A null args gives 0, which skips the lookup below.
            long cardSeqId = (args == null) ? 0 : args.selectedCardSeqId;
            // チュートリアルのフィルター設定
            if (DI.Container.Get<TutorialService>().currentStage == TutorialStageId.Unit) {
                var moniqueCards = cards.Where(i => i.cardId == 10130003);
                if (moniqueCards.Count() > 0) {
                    m_selectedSortType = SortType.CARD_SEQ_ID;
                    m_selectedJobId = JobId.FIGHTER;

                    cardSeqId = moniqueCards.Min(i => i.cardSeqId);
                }
            }
            // If no card has this cardSeqId, initCard stays null and SetCardList falls back to the
            // first displayed card.
            if(cardSeqId > 0) {
                initCard = cards.Where(i => i.cardSeqId == cardSeqId).FirstOrDefault();
            }




            // The list is built before the BGM starts and the tutorial checkpoint is reported.
            SetCardList(cards, initCard);
            DI.Container.Get<SoundService>().Bgm.PlayMypageBGM();
            Or.DI.Container.Get<TutorialService>().OnCheckPoint();
        }

        /// <summary>
        /// 一括売却関連
        /// </summary>

        void BulkLayoff_AutoSelectButtonEnable(bool _isForceDisable = false) {
            bool enable = false;
            if (!_isForceDisable) {
                // Inactive icons are skipped so only icons on screen count.
                foreach (CardBoxIcon iconSource in activeCardBoxList.icons) {
                    if (!iconSource.isActiveAndEnabled) {
                        continue;
                    }
                    CardBoxIconOption iconOption = iconSource.GetComponent<CardBoxIconOption>();
                    if(isAutoSelectTarget(iconOption)) {
                        enable = true;
                    }
                }
            }
            m_bulkLayoffAction.AutoSelectButtonState(enable);
        }

        /// <summary>
        /// Restores the my-page BGM when the BGM player closes.
        /// </summary>
        void OnBgmPlayerClose() {
            var soundService = DI.Container.Get<SoundService>();
            soundService.Bgm.PlayMypageBGM();
        }

        //**********************************************************************
        // Interface
        //**********************************************************************


        void OnViewRemove() {
            // 画面切換え時に所有カードの並び順・絞り込みを保存
            m_setting.Save();
        }

        /// <summary>
        /// The cast expects every registered tab to implement IAllUnitTabAction; tabs start hidden
        /// until a tab button turns on.
        /// </summary>
        void OnAddedTabAction(Action action) {
            action.gameObject.SetActive(false);
            var tab = action as IAllUnitTabAction;
            tab.RemovedCardsEvent += OnRemovedCards;
            tab.UpdatedCardEvent += OnUpdatedCard;
            m_tabs.Add(action);
        }

        /// <summary>
        /// Removes each listed card from a copy of the full list using Card equality, then rebuilds
        /// with no initCard, so outside bulk mode the first displayed card becomes selected.
        /// </summary>
        void OnRemovedCards(Card[] removedCards) {
            var cards = new List<Card>(m_allCards);
            foreach (var card in removedCards) {
                cards.Remove(card);
            }

            SetCardList(cards.ToArray());
        }

        /// <summary>
        /// Reinitializes the matching icon, if it is on screen, from the updated card.
        /// </summary>
        void OnUpdatedCard(Card card) {
            var icon = activeCardBoxList.icons.Where(i => i.card == card).FirstOrDefault();
            if(null != icon) {
                icon.GetComponent<CardBoxIconOption>().Initialize(card);
            }

            // Marking one card as main clears mainCard on every other displayed card; cards hidden
            // by the filter are not touched.
            if(card.mainCard) {
                var cards = m_cards.Where(i => i != card).ToArray();

                foreach (var c in cards) {
                    c.mainCard = false;
                }
            }

            // Reselecting refreshes the detail panel and the tab for the current card; a null
            // selection clears them.
            SelectCard(m_selectedCard);
        }

        //**********************************************************************
        // 一括売却関連
        //**********************************************************************

        void OnExecutedBulkLayoff(Card[] removedCards) {
            // Leaving the mode first clears m_showBulkLayoff, so the SetCardList call inside
            // OnRemovedCards selects a card again instead of returning early.
            ShowBulkLayoff(false);
            OnRemovedCards(removedCards);
        }

        //**********************************************************************
        // UI Event
        //**********************************************************************

        void OnClickCloseButton() {
            dispatcher.MoveAction<MypageAction>();
        }

        /// <summary>
        /// ShowBulkLayoff(false) calls UnSelectAll, so the current card is selected again to
        /// restore its highlight and details.
        /// </summary>
        void OnClickBackButton() {
            ShowBulkLayoff(false);
            SelectCard(m_selectedCard);
        }

        /// <summary>
        /// Shows the tab paired with each button that is on and hides the rest; the Count check
        /// guards buttons without a registered tab.
        /// </summary>
        void OnClickTabButton(bool changed) {
            if (!changed) {
                return;
            }
            for (int i = 0; i < menu.tabButtons.Length; i++) {
                if (m_tabs.Count > i) {
                    m_tabs[i].gameObject.SetActive(menu.tabButtons[i].isOn);
                }
            }
            // The newly visible tab is given the current card.
            activeTab.SetCard(m_selectedCard);
            Or.DI.Container.Get<TutorialService>().OnClick();
        }

        /// <summary>
        /// The selected card is read before switching because activeCardBoxList depends on which
        /// layout is active; afterwards it would point at the other list.
        /// </summary>
        void OnClickSimpleButton() {
            var card = (null == activeCardBoxList.selectedIcon) ? null : activeCardBoxList.selectedIcon.card;
            view.allMode.gameObject.SetActive(false);
            view.simpleMode.gameObject.SetActive(true);
            // The simple list is refreshed from m_cards on entry, since SetCardList only refreshes
            // whichever list was active at the time.
            view.simpleMode.cardBoxList.Refresh(m_cards, OnResetIcon);
            if (null != card) {
                view.simpleMode.cardBoxList.Select(card.cardSeqId);
            }
        }

        /// <summary>
        /// Mirror of OnClickSimpleButton, returning to the all-mode list and carrying the selection
        /// over by cardSeqId.
        /// </summary>
        void OnClickAllButton() {
            var card = (null == activeCardBoxList.selectedIcon) ? null : activeCardBoxList.selectedIcon.card;
            view.simpleMode.gameObject.SetActive(false);
            view.allMode.gameObject.SetActive(true);
            view.allMode.cardBoxList.Refresh(m_cards, OnResetIcon);
            if (null != card) {
                view.allMode.cardBoxList.Select(card.cardSeqId);
            }
        }

        /// <summary>
        /// The auto-select button state is computed before the mode opens; the button lives in all
        /// mode, so ShowBulkLayoff's active check passes.
        /// </summary>
        void OnClickBulkLayoffButton() {
            BulkLayoff_AutoSelectButtonEnable(false);
            ShowBulkLayoff(true);
        }

        /// <summary>
        /// Opens the popup with the current sort and job; deciding applies the values and closes
        /// it, cancelling only closes it.
        /// </summary>
        void OnClickFilterButton(FilterButton button) {
            // 並び順・絞り込み
            var args = new CardFilterPopupAction.Args(SORT_TYPES, m_selectedSortType, (int)m_selectedJobId);
            dispatcher.AddPopupAction<CardFilterPopupAction>(args, (Action a) => {
                var action = a as CardFilterPopupAction;
                action.OnDecide += (sortType, jobId) => {
                    OnDoneCardFilterPopup(sortType, (JobId)jobId);
                    action.RemoveSelf();
                };
                action.OnCancel += () => {
                    action.RemoveSelf();
                };
            });
        }

        /// <summary>
        /// An unchanged pair returns without sound or rebuild; otherwise the new values are stored
        /// for saving and the list is rebuilt from m_allCards with no initCard, so the first card
        /// gets selected.
        /// </summary>
        void OnDoneCardFilterPopup(SortType sortType, JobId jobId) {
            if (sortType == m_selectedSortType && jobId == m_selectedJobId) {
                return;
            }
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
            m_selectedSortType = sortType;
            m_selectedJobId = jobId;
            m_setting.cardSortTypeAllUnit = (int)sortType;
            m_setting.cardFilterJobIdAllUnit = (int)jobId;
            SetCardList(m_allCards);
        }

        /// <summary>
        /// Passed to Refresh as the callback that binds a card to an icon's option component.
        /// </summary>
        void OnResetIcon(CardBoxIcon sender, Card card) {
            sender.GetComponent<CardBoxIconOption>().Initialize(card);
        }

        /// <summary>
        /// In bulk mode the result of Assign decides whether the icon shows as selected; otherwise
        /// the click selects the card for the detail view.
        /// </summary>
        void OnClickCardIcon(CardBoxIcon sender) {
            var icon = sender.GetComponent<CardBoxIconOption>();
            if (m_showBulkLayoff) {
                if (m_bulkLayoffAction.Assign(icon)) {
                    icon.Select();
                }
                else {
                    icon.UnSelect();
                }
            }
            else {
                SelectCard(icon.card);
            }
        }

        /// <summary>
        /// Walks displayed icons, assigning those that pass isAutoSelectTarget; icons Assign
        /// rejects are not counted. The loop breaks once pickCount exceeds targetCount, e.g. with
        /// _count 3 it stops after the fourth assigned icon and disables the auto-select button.
        /// </summary>
        void BulkLayoff_AutoSelect(int _count = 0) {
            int targetCount = Mathf.Max(_count);
            int pickCount = 0;
            if (m_showBulkLayoff) {
                foreach (CardBoxIcon iconSource in activeCardBoxList.icons) {
                    if (!iconSource.isActiveAndEnabled) {
                        continue;
                    }
                    CardBoxIconOption iconOption = iconSource.GetComponent<CardBoxIconOption>();

                    if(!isAutoSelectTarget(iconOption)) {
                        continue;
                    }

                    if(m_bulkLayoffAction.Assign(iconOption)) {
                        iconOption.Select();
                        pickCount++;
                        if(pickCount > targetCount) {
                            BulkLayoff_AutoSelectButtonEnable(true);
                            break;
                            
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A card qualifies only if it is unselected, not assigned or event-assigned, in no deck,
        /// has zero exp, level 1, is unlocked, is rarity C or lower, and has no transmigration;
        /// e.g. a level-1, zero-exp card with deckIndex 0 is rejected.
        /// </summary>
        bool isAutoSelectTarget(CardBoxIconOption _icon) {
            //  以下の条件はすべて避。１つでも該当するカードは除外としてここで弾く
            if (_icon.selected ||
                _icon.card.assigned ||
                _icon.card.isEventAssign ||
                _icon.card.deckIndex >= 0 ||
                _icon.card.exp > 0 ||
                _icon.card.level > 1 ||
                _icon.card.locked ||
                _icon.card.rarity > CardRarityType.C ||
                _icon.card.transmigrationCount > 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the tab paired with the first button that is on, or the first tab when none are
        /// on.
        /// </summary>
        IAllUnitTabAction activeTab {
            get {
                for (int i = 0; i < menu.tabButtons.Length; i++) {
                    if (menu.tabButtons[i].isOn) {
                        return m_tabs[i] as IAllUnitTabAction;
                    }
                }
                return m_tabs.First() as IAllUnitTabAction;
            }
        }

        /// <summary>
        /// Chooses the all-mode list whenever that layout is active in the hierarchy, otherwise the
        /// simple-mode list.
        /// </summary>
        CardBoxListSimple activeCardBoxList {
            get {
                if (view.allMode.isActiveAndEnabled) {
                    return view.allMode.cardBoxList;
                }
                else {
                    return view.simpleMode.cardBoxList;
                }
            }
        }
        /// <summary>
        /// 所持カードリストを更新
        /// 全モード、シンプルモード連動
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="initCard"></param>
        void SetCardList(Card[] cards, Models.Card initCard = null) {
            // The unfiltered input is kept so later filter changes and removals start from the
            // full list.
            m_allCards = cards;

            m_cards = FilterCardList(cards);

            view.allMode.filterButton.sortType = m_selectedSortType;
            view.allMode.filterButton.filteringJobId = (int)m_selectedJobId;

            // Only the visible list is refreshed; the other is refreshed when the layout switches.
            activeCardBoxList.Refresh(m_cards, OnResetIcon);

            // In bulk mode no card is selected, so the layoff selection is left alone; the loading
            // overlay is closed on both paths.
            if (m_showBulkLayoff) {
                DI.Container.Get<ModalService>().CloseLoading();
                return;
            }

            // A null or filtered-out initCard falls back to the first displayed card, or null for
            // an empty list, which clears the details.
            if (initCard == null || !m_cards.Contains(initCard)) {
                initCard = m_cards.FirstOrDefault();
            }

            SelectCard(initCard);

            DI.Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// Applies the current job filter with CardFilterType.None, then sorts by the selected sort
        /// type.
        /// </summary>
        Card[] FilterCardList(Card[] cards) {
            var filter = CardFilter.Create(cards);

            int filteringJobId = (int)m_selectedJobId;

            return filter.In(CardFilterType.None, filteringJobId).Sort(m_selectedSortType).ToArray();
        }

        /// <summary>
        /// フルアート、結合数などのカード詳細情報更新
        /// </summary>
        /// <param name="card"></param>
        void SelectCard(Card card) {
            // A null card clears the detail panel and tells the active tab there is no card.
            if (card == null) {
                m_selectedCard = null;
                view.simpleMode.characterFull.gameObject.SetActive(false);
                view.simpleMode.lockIcon.enabled = false;
                view.simpleMode.facilityIcon.enabled = false;
                view.simpleMode.eventAssingIcon.enabled = false;
                view.simpleMode.classupEffect.gameObject.SetActive(false);
                view.simpleMode.assingIcon.visible = false;
                activeTab.SetCard(null);

                return;
            }
            m_selectedCard = card;
            
            activeTab.SetCard(card);
            activeCardBoxList.Select(card.cardSeqId);

            view.simpleMode.lockIcon.enabled = card.locked;

            // Both icons are reset first: an event assignment shows the event icon, any other
            // assignment the facility icon, and an unassigned card shows neither.
            view.simpleMode.facilityIcon.enabled = false;
            view.simpleMode.eventAssingIcon.enabled = false;
            if (card.assigned) {
                if (card.isEventAssign) {
                    view.simpleMode.facilityIcon.enabled = false;
                    view.simpleMode.eventAssingIcon.enabled = true;
                }
                else {
                    view.simpleMode.facilityIcon.enabled = true;
                    view.simpleMode.eventAssingIcon.enabled = false;
                }
            }


            view.simpleMode.classupEffect.gameObject.SetActive(card.canClassUp);

            // A deck member shows its deck index as text, e.g. deckIndex 2 shows "2"; a negative
            // index means no deck.
            if (card.deckIndex >= 0) {
                view.simpleMode.assingIcon.visible = true;
                view.simpleMode.assingIcon.state = card.deckIndex.ToString();
            }
            else {
                view.simpleMode.assingIcon.visible = false;
            }

            // Class-up stays usable only while jobRank is below maxJobRank.
            menu.classupButton.interactable = card.jobRank < card.maxJobRank;

            view.simpleMode.characterFull.gameObject.SetActive(true);
            // Full art loads lazily from a path built from the card id.
            view.simpleMode.characterFull.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaFullPath((int)card.cardId));
        }

        /// <summary>
        /// Does nothing unless all mode is active, so bulk layoff can neither open nor close from
        /// simple mode. The header switches to BACK, which OnClickBackButton handles to leave the
        /// mode.
        /// </summary>
        void ShowBulkLayoff(bool show) {
            if (!view.allMode.isActiveAndEnabled) {
                return;
            }

            m_showBulkLayoff = show;
            menu.header.ChangeLeftButton(show ? PopupHeader.LeftButton.BACK : PopupHeader.LeftButton.HOME);

            view.allMode.Simplemode_footer.SetActive(!show);
            view.allMode.filterButton.interactable = !show;

            if (show) {
                view.allMode.ButtonGroupe.alpha = 0f;
                view.allMode.ButtonGroupe.interactable = false;
            }
            else {
                view.allMode.ButtonGroupe.alpha = 1f;
                view.allMode.ButtonGroupe.interactable = true;
            }
            ShowTabs(!show);
            // Highlights are cleared and each icon's protected marker toggled, and the layoff
            // action is cleared on both entry and exit so earlier assignments do not carry over.
            activeCardBoxList.UnSelectAll();
            foreach (var icon in activeCardBoxList.icons) {
                icon.GetComponent<CardBoxIconOption>().ShowProtected(show);
            }
            m_bulkLayoffAction.gameObject.SetActive(show);
            m_bulkLayoffAction.Clear();

            if(show) {
                ArrowSpriteTimingReset();
            }
        }
        void ArrowSpriteTimingReset() {
            // Calls any OnArrowSpriteTimingReset method on components in this action's hierarchy
            // and in the layoff action's hierarchy.
            BroadcastMessage("OnArrowSpriteTimingReset");
            m_bulkLayoffAction.BroadcastMessage("OnArrowSpriteTimingReset");
        }
        /// <summary>
        /// Hides all tab buttons and tabs, and on show restores only the tab whose button is on;
        /// each button index needs a matching entry in m_tabs.
        /// </summary>
        void ShowTabs(bool show) {
            for (int i = 0; i < menu.tabButtons.Length; i++) {
                menu.tabButtons[i].gameObject.SetActive(show);
                m_tabs[i].gameObject.SetActive(menu.tabButtons[i].isOn && show);
            }
        }

        void OnGlobalEquipmentLock() {
            // The overlay opened here is closed by SetCardList and again after it in the callback.
            DI.Container.Get<ModalService>().OpenLoading();

            // Cards are fetched again and the current selection is kept by matching cardSeqId,
            // since the new card objects are different instances. With no card selected (an empty
            // filtered list) none is matched and SetCardList picks the first card.
            engine.rpc.Call(CardBox.GetCardsAll(), (r) => {
                var cards = ModelHelper.GetArray<Card>(r.collection);
                Card initCard = null;
                initCard = cards.Where(i => m_selectedCard != null && i.cardSeqId == m_selectedCard.cardSeqId).FirstOrDefault();
                SetCardList(cards, initCard);
                DI.Container.Get<ModalService>().CloseLoading();
            });
        }
        /// <summary>
        /// Same refetch as OnGlobalEquipmentLock, keeping the selection by cardSeqId.
        /// </summary>
        void OnGlobalEquipmentUnlock() {
            DI.Container.Get<ModalService>().OpenLoading();

            engine.rpc.Call(CardBox.GetCardsAll(), (r) => {
                var cards = ModelHelper.GetArray<Card>(r.collection);
                Card initCard = null;
                initCard = cards.Where(i => m_selectedCard != null && i.cardSeqId == m_selectedCard.cardSeqId).FirstOrDefault();
                SetCardList(cards, initCard);
                DI.Container.Get<ModalService>().CloseLoading();
            });
        }



        /// <summary>
        /// Only item effects of type GACHA trigger a refetch; other events return.
        /// </summary>
        void OnGlobalItemUsed(int eventType) {
            if(eventType != (int)ItemEffectType.GACHA) {
                return;
            }
            DI.Container.Get<ModalService>().OpenLoading();

            engine.rpc.Call(CardBox.GetCardsAll(), (r) => {
                var cards = ModelHelper.GetArray<Card>(r.collection);
                Card initCard = null;
                initCard = cards.Where(i => m_selectedCard != null && i.cardSeqId == m_selectedCard.cardSeqId).FirstOrDefault();
                SetCardList(cards, initCard);
                DI.Container.Get<ModalService>().CloseLoading();
            });
        }


    }

}

namespace Brirezo.Views.AllUnit {
    /// <summary>
    /// Holds the all-mode UI references that AllUnitAction toggles: ButtonGroupe is faded and made
    /// non-interactive and Simplemode_footer hidden while bulk layoff is shown.
    /// </summary>
    public class AllUnitAllMode : MonoBehaviour
    {
        public CardBoxListSimple cardBoxList;
        public JobFilterButton filterButton;
        public CanvasGroup ButtonGroupe;
        public Button bulkLayoffButton;

        public Button simpleButton;
        public GameObject Simplemode_footer;

        public GameObject Allmode_footer;
    }
}
