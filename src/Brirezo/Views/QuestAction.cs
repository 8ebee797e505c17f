/*
 * Runs the quest-selection screen. On load it may send the player to another screen based on the
 * saved quest mode; otherwise it fetches chapter, labyrinth, character-story, deck and shop data
 * over RPC and builds the view's lists. Navigation is kept in string fields: the current tab
 * (main, special or labyrinth), the underlying tab mode, and a list depth per tab (part, chapter
 * or stage for main; chapter or stage for special). The Set and Show coroutines update those
 * fields and the view together, and the back button walks the depth upward. Selections the player
 * confirms are written to the user settings service, which the next load reads to restore where
 * the player left off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;
using Or.Serialization;
using Or.DI;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Views.Quest;

namespace Brirezo.Views
{
    /// <summary>
    /// Many of the view-changing coroutines bracket their work with the loading modal. Button
    /// handlers start coroutines and return at once, so the fields below are the only link between
    /// successive clicks.
    /// </summary>
    public class QuestAction : Action<QuestView>
    {
        /// <summary>
        /// Persistent settings: last quest mode, saved tab, part, chapter and stage ids, and the
        /// limit part id all live here and survive leaving the screen.
        /// </summary>
        private UserSettingsService m_userSettingsService  { get; set; }
        private UserResource m_resource { get; set; }
        /// <summary>
        /// Read for box-limit checks before a quest is accepted and for large boss gate visibility.
        /// </summary>
        private UserStatus m_status { get; set; }

        /// <summary>
        /// Fetched first and passed to the main chapters request, so it must be set before
        /// GetMainChapters runs.
        /// </summary>
        private int m_mainChaptersCount { get; set; }
        /// <summary>
        /// Entry 0 is treated as the newest chapter: its part_id becomes the limit part, and when
        /// its coming_soon flag is 1 the code falls back to entry 1, which is assumed to exist in
        /// that case.
        /// </summary>
        private JsonCollection m_mainChapters { get; set; }
        private JsonCollection m_specialChapters { get; set; }
        private JsonCollection m_mainStages { get; set; }
        private JsonCollection m_specialStages { get; set; }
        /// <summary>
        /// Null when the labyrinth request returns an empty collection; that null hides the
        /// labyrinth entry and makes a saved labyrinth tab fall back to main.
        /// </summary>
        private JsonDictionary m_labyrinthInfo { get; set; }

        /// <summary>
        /// When false, m_characterStorys stays null and no stories request is made.
        /// </summary>
        private bool m_hasCharacters { get; set; }
        private JsonCollection m_characterStorys { get; set; }

        /// <summary>
        /// Part whose chapters are listed; saved to currentPartId when a quest is accepted.
        /// </summary>
        private int m_partId { get; set; }
        /// <summary>
        /// The four selections below are what OnClickReceiveButton reads to save ids and build the
        /// deck popup arguments for the main and special tabs.
        /// </summary>
        private JsonDictionary m_selectMainChapter { get; set; }
        private JsonDictionary m_selectMainStage { get; set; }
        private JsonDictionary m_selectSpecialChapter { get; set; }
        private JsonDictionary m_selectSpecialStage { get; set; }

        /// <summary>
        /// One of "main", "special" or "labyrinth"; decides which selection is accepted and how the
        /// back button behaves.
        /// </summary>
        private string m_currentQuestTab { get; set; } = "main";
        /// <summary>
        /// Only ever "main" or "special", so it remembers which tab to return to after the
        /// labyrinth overlay closes.
        /// </summary>
        private string m_questTabMode { get; set; } = "main";
        /// <summary>
        /// Depth of the main list: "part", then "chapter", then "stage"; back steps one level up.
        /// </summary>
        private string m_mainQuestListMode { get; set; } = "chapter";
        /// <summary>
        /// Either "chapter" or "stage"; back always returns to "chapter".
        /// </summary>
        private string m_specialQuestListMode { get; set; } = "chapter";
        /// <summary>
        /// Null, "detail", "helper" or "rare" plus a number. Pressing the button that matches the
        /// stored mode hides its panel and clears the mode, so each detail button works as a
        /// toggle.
        /// </summary>
        private string m_detailButtonMode { get; set; } = null;

        private JsonCollection m_decks { get; set; }
        private JsonDictionary m_foodShop { get; set; }

        /// <summary>
        /// Stays null unless the load event carried Args; read only when restoring the special tab.
        /// </summary>
        private QuestAction.Args m_args;

        public QuestAction()
        {
        }

        /// <summary>
        /// The data steps must run in this order. The chapter count feeds the chapter request, the
        /// limit and current part are derived from the chapter list, and the main chapter list is
        /// built before the saved selection is restored.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_userSettingsService = engine.userSettings;
            m_status  = engine.user.status;

            if(eventData.args != null)
            {
                // The cast uses as, so arguments of another type leave m_args null rather than
                // throwing.
                m_args = (eventData.args as Args);
            }

            var sound = Container.Get<SoundService>();
            // The BGM is initialised before the redirect check, so it runs even when the screen
            // immediately moves elsewhere.
            yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.QUEST_MAP));

            // クエスト種類切り替え
            if(!string.IsNullOrEmpty(m_userSettingsService.lastQuestMode) && m_userSettingsService.lastQuestMode != "quest")
            {
                // The large boss redirect needs both the event-open and release checks. If either
                // fails, control falls through and the mode is reset to "quest" below. The
                // character story redirect has no such condition.
                if(m_userSettingsService.lastQuestMode == "large_boss" && m_status.isLARGE_BOSS_EVENT_OPEN() && m_status.isLARGE_BOSS_RELEASE())
                {
                    dispatcher.MoveAction<LargeBossGateAction>();
                    yield break;
                }
                else if(m_userSettingsService.lastQuestMode == "character_story")
                {
                    dispatcher.MoveAction<CharaStoryAction>();
                    yield break;
                }
            }

            // Resetting the mode means later loads stay on this screen until another screen sets
            // lastQuestMode again.
            m_userSettingsService.lastQuestMode = "quest";
            // Seeded from settings, but ShowMainPart and later steps overwrite this field during
            // load; AutomaticSelection therefore switches on the saved setting, not on this field.
            m_currentQuestTab = m_userSettingsService.currentQuestTab;
            m_resource = this.engine.user.resource;

            // ラージボス追加
            setLargeBossGate();

            // Listeners are attached before any list is built. Each += adds another handler, so
            // this must run once per view instance.
            yield return StartCoroutine(SetListener());

            yield return StartCoroutine(GetMainChaptersCount());
            yield return StartCoroutine(GetMainChapters());
            yield return StartCoroutine(GetSpecialChapters());
            yield return StartCoroutine(GetLabyrinths());
            yield return StartCoroutine(GetCharacterStorys());

            // SetLimitPartId and GetPartid both read m_mainChapters[0], so they need
            // GetMainChapters to have finished.
            yield return StartCoroutine(SetLimitPartId());
            // Runs after SetLimitPartId because that step may reset currentPartId to 0, which
            // sends GetPartid to the limit-part fallback.
            yield return StartCoroutine(GetPartid());

            // Builds the part (section) list and shows it as the initial main view.
            yield return StartCoroutine(SetMainPart());

            yield return StartCoroutine(SetSpecialChapter());
            yield return StartCoroutine(SetLabyrinth());
            yield return StartCoroutine(SetCharacterStory());


            // Decks and the food shop are only passed on to the deck popup when a quest is
            // accepted.
            yield return StartCoroutine(GetDecks());
            yield return StartCoroutine(GetFoodShop());

            // Builds the chapter list for the resolved part; AutomaticSelection may then move the
            // view deeper or to another tab.
            yield return StartCoroutine(SetMainChapter(m_partId));
            yield return StartCoroutine(AutomaticSelection());
        }

        /// <summary>
        /// Switches on the saved tab, not on m_currentQuestTab. Every listed case ends with yield
        /// break, so the code after the switch runs only when the saved tab is none of "labyrinth",
        /// "main" or "special".
        /// </summary>
        private IEnumerator AutomaticSelection()
        {
            switch(m_userSettingsService.currentQuestTab)
            {
                case "labyrinth":
                    // A saved labyrinth tab with no labyrinth data falls back to restoring the
                    // main quest.
                    if(m_labyrinthInfo == null)
                    {
                        yield return StartCoroutine(AutoSelectMainQuest());
                        yield break;
                    }

                    yield return StartCoroutine(SetLabyrinthStage());
                    yield break;

                case "main":
                    yield return StartCoroutine(AutoSelectMainQuest());
                    yield break;

                case "special":
                    yield return StartCoroutine(AutoSelectSpecialQuest());
                    yield break;
            }

            // coming_soon = 1の場合は次の章扱い
            if((int)m_mainChapters[0].dictionary["coming_soon"] != 1)
            {
                // SetMainStage without autoFlg selects the chapter's first stage and shows its
                // detail.
                yield return StartCoroutine(SetMainStage(m_mainChapters[0].dictionary));
            }
            else
            {
                yield return StartCoroutine(SetMainStage(m_mainChapters[1].dictionary));
            }
        }

        /// <summary>
        /// Restores the main selection from settings in three steps: part, then chapter, then
        /// stage. It ends by highlighting the stage component and showing its details.
        /// </summary>
        private IEnumerator AutoSelectMainQuest()
        {
            // PartIDの選択
            if(m_userSettingsService.currentPartId == 0)
            {
                // currentPartId 0 means the player was at the part list, which SetLimitPartId also
                // forces when the newest part changes; the part list is shown and nothing deeper
                // is restored.
                yield return StartCoroutine(ShowMainPart());
                yield break;
            }

            // ChapterIDの選択
            if(m_userSettingsService.lastChapterId == 0)
            {
                // With no saved chapter, the first chapter is used, or the second when the first
                // is only a coming-soon placeholder.
                m_selectMainChapter = m_mainChapters[0].dictionary;
                if((int)m_mainChapters[0].dictionary["coming_soon"] == 1)
                {
                    m_selectMainChapter = m_mainChapters[1].dictionary;
                }
            }
            else
            {
                // When questFirstAttained is set, the saved chapter is ignored and the newest
                // chapter is chosen; otherwise the chapter with the saved chapter_id is looked up.
                if(m_userSettingsService.questFirstAttained == true)
                {
                    m_selectMainChapter = m_mainChapters[0].dictionary;
                }
                else
                {
                    // FirstOrDefault yields null when the saved chapter is no longer in the list,
                    // and the null branch below handles that.
                    m_selectMainChapter = (JsonDictionary)m_mainChapters.Where(i => (int)i.dictionary["chapter_id"] == m_userSettingsService.lastChapterId).FirstOrDefault();
                }

                if(m_selectMainChapter == null)
                {
                    // coming_soon = 1の場合は次の章扱い
                    m_selectMainChapter = m_mainChapters[0].dictionary;
                    if((int)m_mainChapters[0].dictionary["coming_soon"] == 1)
                    {
                        m_selectMainChapter = m_mainChapters[1].dictionary;
                    }
                }
                else if((int)m_selectMainChapter["coming_soon"] == 1)
                {
                    // A saved chapter that is now coming soon is swapped for entry 1, the same
                    // rule applied to a fresh selection.
                    m_selectMainChapter = m_mainChapters[1].dictionary;
                }
            }

            // StageIDの選択
            yield return StartCoroutine(SetMainStage(m_selectMainChapter, true));

            // The stages were loaded with autoFlg true, so nothing is selected yet. Under
            // questFirstAttained a one-stage chapter shows the chapter list instead. A first stage
            // flagged new is picked directly. Otherwise the newest playable chapter is reloaded
            // and its first stage is picked.
            if(m_userSettingsService.questFirstAttained == true)
            {
                if(m_mainStages.Count == 1)
                {
                    yield return StartCoroutine(ShowMainChapter(m_partId));
                    yield break;
                }

                if((int)m_mainStages[0].dictionary["new"] == 1)
                {
                    m_selectMainStage = m_mainStages[0].dictionary;
                }
                else
                {
                    if((int)m_mainChapters[0].dictionary["coming_soon"] == 1)
                    {
                        m_selectMainChapter = m_mainChapters[1].dictionary;
                        // Reloads m_mainStages for the second chapter so that the first stage
                        // taken below belongs to it.
                        yield return StartCoroutine(SetMainStage(m_selectMainChapter, true));
                    }
                    else
                    {
                        m_selectMainChapter = m_mainChapters[0].dictionary;
                    }

                    m_selectMainStage = m_mainStages[0].dictionary;
                }
            }
            else
            {
                // Restores the saved stage id within the loaded stages; if it is gone, the
                // chapter's first stage is used.
                m_selectMainStage =  (JsonDictionary)m_mainStages.Where(i => (int)i.dictionary["stage_id"] == m_userSettingsService.lastStageId).FirstOrDefault();

                if(m_selectMainStage == null)
                {
                    m_selectMainStage =  m_mainStages[0].dictionary;
                }
            }

            // Passing true includes inactive children, so the matching stage component is found
            // even if it is not currently active.
            var selectedMainStage = view.main.mainStagesContent.gameObject.GetComponentsInChildren<MainStage>(true)
                .Where(i => i.stageInfo["stage_id"] == m_selectMainStage["stage_id"])
                .FirstOrDefault();

            // The stage is highlighted before ShowMainStage loads its details and switches to the
            // stage panel.
            yield return view.main.SelectMainStage(selectedMainStage);
            yield return StartCoroutine(ShowMainStage());
        }

        /// <summary>
        /// Restores the special selection. A missing saved chapter, or arrival from an event move,
        /// stops at the special chapter list; otherwise the chapter's stages are loaded and the
        /// saved or first stage is selected.
        /// </summary>
        private IEnumerator AutoSelectSpecialQuest()
        {
            // ChapterIDの選択
            var specialChapterInfo = m_specialChapters.Where(i => (int)i.dictionary["special_quest_id"] == m_userSettingsService.lastSpecialChapterId).FirstOrDefault();

            if(specialChapterInfo == null)
            {
                // エラー対応
                OnClickSpecialTabButton();
                // The saved special chapter has left the list, so only the special tab's chapter
                // list is shown.
                yield break;
            }

            // 急遽開催のイベントからの遷移の場合
            if(m_args != null && m_args.isEventMove)
            {
                // When the screen was opened with isEventMove set, the saved stage is not restored
                // and the chapter list is shown instead.
                OnClickSpecialTabButton();
                yield break;
            }

            // Repeats the lookup above; it is known to be non-null at this point.
            m_selectSpecialChapter = (JsonDictionary)m_specialChapters.Where(i => (int)i.dictionary["special_quest_id"] == m_userSettingsService.lastSpecialChapterId).FirstOrDefault();

            // autoFlg true loads and lists the stages but leaves the choice of stage to the code
            // below.
            yield return StartCoroutine(SetSpecialStage(m_selectSpecialChapter, true));

            // questFirstAttained picks the first stage; otherwise the saved stage id is used when
            // present, falling back to the first stage.
            if(m_userSettingsService.questFirstAttained == true)
            {
                m_selectSpecialStage = m_specialStages[0].dictionary;
            }
            else if(m_specialStages.Where(i => (int)i.dictionary["stage_id"] == m_userSettingsService.lastSpecialStageId).FirstOrDefault() == null)
            {
                m_selectSpecialStage = m_specialStages[0].dictionary;
            }
            else
            {
                m_selectSpecialStage = (JsonDictionary)m_specialStages.Where(i => (int)i.dictionary["stage_id"] == m_userSettingsService.lastSpecialStageId).FirstOrDefault();

                if(m_selectSpecialStage == null)
                {
                    m_selectSpecialStage =  m_specialStages[0].dictionary;
                }
            }

            // Unlike the main lookup, this call leaves out the true argument, so inactive children
            // are not searched.
            var selectedSpecialStage = view.special.specialStagesContent.gameObject.GetComponentsInChildren<SpecialStage>()
                .Where(i => i.stageInfo["stage_id"] == m_selectSpecialStage["stage_id"])
                .FirstOrDefault();

            yield return view.special.SelectSpecialStage(selectedSpecialStage);
            yield return StartCoroutine(ShowSpecialStage());

            // The tab switch runs after SetSpecialStage has put the list in "stage" mode, so
            // ShowSpecialSelectionQuestList shows the stage panel again during the slide.
            OnClickSpecialTabButton();
        }


        private IEnumerator SetListener()
        {
            view.main.ClickMainSectionButton += OnClickMainSectionButton;
            view.main.ClickMainChapterButton += OnClickMainChapterButton;
            view.main.ClickMainStageButton += OnClickMainStageButton;
            view.special.ClickSpecialChapterButton += OnClickSpecialChapter;
            view.special.ClickSpecialStageButton += OnClickSpecialStage;
            view.questDetails.ClickRareItemButton += OnClickRareDropButton;

            // Fires when the tab slide finishes; OnFadeOutComplete hides the other tab's panels
            // and closes the loading modal opened by the tab handlers.
            view.main.tab.FadeOutCompleteEvent += OnFadeOutComplete;


            view.characterStoryButton.OnClickAsObservable()
                .Subscribe(_ => OnClickCharacterStoryButton());

            view.labyrinthButton.OnClickAsObservable()
                .Subscribe(_ => OnClickLabyrinthButton());

            view.blackLightImg.OnClickAsObservable()
                .Subscribe(_ => OnClickLabyrinthBlackLight());

            view.questDetails.detailButton.OnClickAsObservable()
                .Subscribe(_ => OnClickDetailButton());

            view.mainTabButton.OnClickAsObservable()
                .Subscribe(_ => OnClickMainTabButton());
            
            view.specialTabButton.OnClickAsObservable()
                .Subscribe(_ => OnClickSpecialTabButton());

            view.header.homeButton.OnClickAsObservable()
                .Subscribe(_ => {
                    // The home button leaves for the my page screen directly, without saving any
                    // selection.
                    dispatcher.MoveAction<MypageAction>();
                });

            view.header.backButton.OnClickAsObservable()
                .Subscribe(_ => OnClickBackButton());
            
            view.questRecieveButton.OnClickAsObservable()
                .Subscribe(_ => OnClickReceiveButton());

            view.questDetails.HelperButton.OnClickAsObservable()
                .Subscribe(_ => OnClickHelperDetailButton());

            yield break;
        }


        /// <summary>
        /// The RPC result is cast straight to int and later passed to the main chapter request.
        /// </summary>
        private IEnumerator GetMainChaptersCount()
        {
            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Quest.GetMainChaptersCount(), response);
            m_mainChaptersCount = (int)response.result;
        }

        private IEnumerator GetMainChapters()
        {
            var response = this.engine.rpc.ObtainResponse();

            // The count fetched earlier is passed with a second argument of 0; the result replaces
            // the whole chapter list.
            yield return engine.rpc.CallWait(Commands.Quest.MainChapters(m_mainChaptersCount, 0), response);
            m_mainChapters = response.result.collection;
        }

        private IEnumerator GetSpecialChapters()
        {
            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Quest.SpecialChapters(), response);
            // Also called from UpdateSpecialChapters, so the list can be refreshed after the first
            // load.
            m_specialChapters = response.result.collection;
        }

        /// <summary>
        /// Only the first entry of the returned collection is kept, and an empty collection leaves
        /// the labyrinth data null.
        /// </summary>
        private IEnumerator GetLabyrinths()
        {
            var response = this.engine.rpc.ObtainResponse();


            yield return engine.rpc.CallWait(Commands.Quest.Labyrinths(), response);

            //闇市の結晶未入手の場合
            if(response.result.collection.Count == 0)
            {
                m_labyrinthInfo = null;
                yield break;
            }

            m_labyrinthInfo = response.result.collection[0].dictionary;
        }

        /// <summary>
        /// Asks first whether any characters exist and reuses the same response object for the
        /// stories request, which is made only when that answer is true.
        /// </summary>
        private IEnumerator GetCharacterStorys()
        {
            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Quest.HasCharacters(), response);

            m_hasCharacters = (bool)response.result;


            //キャラストーリーがない場合は処理スルー
            if((bool)response.result == false)
            {
                m_characterStorys = null;
                yield break;
            }

            // Overwrites the boolean result in the shared response with the story collection.
            yield return engine.rpc.CallWait(Commands.Quest.Characters(), response);
            m_characterStorys = response.result.collection;


        }

        private IEnumerator GetDecks()
        {
            var repsonse = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Deck.GetAll(), repsonse);

            m_decks = repsonse.result.collection;
        }

        private IEnumerator GetFoodShop()
        {
            // The lineup is requested for this single shop id, and its dictionary is handed to the
            // deck popup unchanged.
            var shops = new int[]{ 1000 };
            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Resource.GetShopLineup(shops), response);

            m_foodShop = response.result.dictionary;
        }

        /// <summary>
        /// Keeps limitPartId equal to the part_id of chapter entry 0. Example: stored limit 3,
        /// newest part 4: the limit becomes 4 and currentPartId becomes 0, so the part list opens.
        /// When the stored limit is 0 it is set first, the comparison then matches, and
        /// currentPartId is not reset.
        /// </summary>
        private IEnumerator SetLimitPartId()
        {
            // 制限にかかわるID未定義の場合最新章をLimitID設定
            if(m_userSettingsService.limitPartId == 0)
            {
                m_userSettingsService.limitPartId = (int)m_mainChapters[0].dictionary["part_id"];
            }

            if(m_userSettingsService.limitPartId != (int)m_mainChapters[0].dictionary["part_id"])
            {
                m_userSettingsService.limitPartId = (int)m_mainChapters[0].dictionary["part_id"];
                m_userSettingsService.currentPartId = 0;
            }

            yield break;
        }

        /// <summary>
        /// An in-range saved part (1 to 998) is used as is. Otherwise the limit part is used, or
        /// one less when chapter 0 is coming soon. Example: limit 4 with chapter 0 coming soon
        /// gives part 3.
        /// </summary>
        private IEnumerator GetPartid()
        {
            // CurrentIDが超巨大数や自然数以外で渡されていた場合(クエストボタンが起動時押された場合)
            if(m_userSettingsService.currentPartId >= 999 || m_userSettingsService.currentPartId <= 0)
            {
                if((int)m_mainChapters[0].dictionary["coming_soon"] == 1)
                {
                    m_partId = m_userSettingsService.limitPartId - 1;
                }
                else
                {
                    m_partId = m_userSettingsService.limitPartId;
                }
            }
            else
            {
                m_partId = m_userSettingsService.currentPartId;
            }

            yield break;
        }

        /// <summary>
        /// Builds the part list from every chapter, then shows it.
        /// </summary>
        private IEnumerator SetMainPart()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            yield return view.main.AddMainSectionList(m_mainChapters);

            yield return StartCoroutine(ShowMainPart());

            modal.CloseLoading();
        }

        /// <summary>
        /// Part is the top level of the main tab, so the header's left button becomes HOME rather
        /// than BACK.
        /// </summary>
        private IEnumerator ShowMainPart()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            m_currentQuestTab = "main";
            m_questTabMode = "main";
            m_mainQuestListMode = "part";

            yield return view.ShowMainSection(m_hasCharacters, m_labyrinthInfo);

            yield return view.background.SetBgImg(0);
            yield return view.stageName.SetTitleImg();

            view.header.ChangeLeftButton(PopupHeader.LeftButton.HOME);

            modal.CloseLoading();
        }

        /// <summary>
        /// Lists only the chapters whose part_id equals section before showing them; also reached
        /// from a part button click.
        /// </summary>
        private IEnumerator SetMainChapter(int section)
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            yield return view.main.AddMainChaptersList((m_mainChapters.Where(i => (int)i.dictionary["part_id"] == section)).ToList());

            yield return StartCoroutine(ShowMainChapter(section));

            modal.CloseLoading();
        }

        /// <summary>
        /// Stores section as the current part, which OnClickReceiveButton later saves, and sets the
        /// header to BACK because the part list sits above.
        /// </summary>
        private IEnumerator ShowMainChapter(int section)
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            m_partId = section;

            // タブとクエストListを設定
            m_currentQuestTab = "main";
            m_questTabMode = "main";
            m_mainQuestListMode = "chapter";

            yield return view.ShowMainChapters(m_hasCharacters, m_labyrinthInfo);

            yield return view.background.SetBgImg(0);
            yield return view.stageName.SetSectionTitleText(m_partId);

            view.header.ChangeLeftButton(PopupHeader.LeftButton.BACK);

            modal.CloseLoading();
        }

        /// <summary>
        /// Records the chapter, fetches its stages by chapter_id and rebuilds the view's stage
        /// list. With autoFlg false the first stage is selected and shown. With true the caller
        /// must set m_selectMainStage and show it.
        /// </summary>
        private IEnumerator SetMainStage(JsonDictionary mainChapterInfo, bool autoFlg = false)
        {
            m_selectMainChapter = mainChapterInfo;
            // タブとクエストListを設定
            m_currentQuestTab = "main";
            m_questTabMode = "main";
            m_mainQuestListMode = "stage";

            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Quest.MainStages((int)m_selectMainChapter["chapter_id"]), response);

            m_mainStages = response.result.collection;

            yield return view.main.AddMainStages(response.result.collection);

            if(autoFlg == false)
            {
                // Takes entry 0 of the fetched stages, so a chapter is expected to return at least
                // one stage.
                m_selectMainStage = response.result.collection[0].dictionary;
                yield return StartCoroutine(ShowMainStage());
            }

            modal.CloseLoading();
        }

        /// <summary>
        /// Details are loaded before the stage panel is shown, so the panel opens with the selected
        /// stage already filled in.
        /// </summary>
        private IEnumerator ShowMainStage()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            yield return StartCoroutine(SetQuestDetail(m_selectMainStage));

            yield return view.ShowMainStages();

            view.header.ChangeLeftButton(PopupHeader.LeftButton.BACK);

            modal.CloseLoading();
        }

        /// <summary>
        /// Rebuilds the special chapter list from the current m_specialChapters;
        /// UpdateSpecialChapters calls it after refetching.
        /// </summary>
        private IEnumerator SetSpecialChapter()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            yield return view.special.AddSpecialChaptersList(m_specialChapters);

            modal.CloseLoading();
        }

        /// <summary>
        /// Same flow as SetMainStage for the special tab. A null stage collection is treated as an
        /// ended time-limited quest: settings are reset, an alert is shown, and dismissing it moves
        /// to the my page screen.
        /// </summary>
        private IEnumerator SetSpecialStage(JsonDictionary specialChapterInfo, bool autoFlg = false)
        {
            m_selectSpecialChapter = specialChapterInfo;
            // タブとクエストListを設定
            m_currentQuestTab = "special";
            m_questTabMode = "special";
            m_specialQuestListMode = "stage";

            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            var response = this.engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Commands.Quest.SpecialStages((int)m_selectSpecialChapter["special_quest_id"]), response);

            if(response.result.collection == null)
            {
                modal.CloseLoading();
                // Resetting mode and tab means the next load opens on the main tab rather than
                // trying to restore this special chapter.
                m_userSettingsService.lastQuestMode = "quest";
                m_userSettingsService.currentQuestTab  = "main";
                modal.OpenAlert("クエスト時間終了", "時間限定クエストは終了しました。\n社長室に戻ります。",
                () => {
                    dispatcher.MoveAction<MypageAction>();
                });
                yield break;
            }

            m_specialStages = response.result.collection;

            yield return view.special.AddSpecialStagesList(m_specialStages);
            
            if(autoFlg == false)
            {
                m_selectSpecialStage = m_specialStages[0].dictionary;
                yield return StartCoroutine(ShowSpecialStage());
            }

            modal.CloseLoading();
        }

        /// <summary>
        /// The header is switched to BACK before the details load, unlike ShowMainStage, which
        /// switches it after.
        /// </summary>
        private IEnumerator ShowSpecialStage()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            view.header.ChangeLeftButton(PopupHeader.LeftButton.BACK);

            yield return StartCoroutine(SetQuestDetail(m_selectSpecialStage));

            yield return view.ShowSpecialStages();

            modal.CloseLoading();
        }

        /// <summary>
        /// Shows or hides the labyrinth entry depending on whether labyrinth data was returned.
        /// </summary>
        private IEnumerator SetLabyrinth()
        {
            if(m_labyrinthInfo != null)
            {
                yield return view.ShowLabyrinth();
            }
            else
            {
                yield return view.HideLabyrinth();
            }
        }

        /// <summary>
        /// No characters hides the whole entry. Otherwise the new-story icon is shown only when
        /// some story has new equal to 1. m_characterStorys is non-null here because it is set to
        /// null only when m_hasCharacters is false.
        /// </summary>
        private IEnumerator SetCharacterStory()
        {
            if(m_hasCharacters == false)
            {
                yield return view.HideCharacterStory();
                yield break;
            }

            if(m_characterStorys.Where(i => (int)i.dictionary["new"] == 1).FirstOrDefault() == null)
            {
                yield return view.HideCharacterStoryIcon();
                yield break;
            }

            yield return view.ShowCharacterStoryIcon();

        }

        /// <summary>
        /// Stores the stage in the selection field for the current tab; on the labyrinth tab
        /// neither field changes. It then resets the detail panels and toggles, and fills the
        /// background and details from the stage's area_id and data.
        /// </summary>
        private IEnumerator SetQuestDetail(JsonDictionary questStageInfo)
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            switch(m_currentQuestTab)
            {
                case "main":
                    m_selectMainStage = questStageInfo;
                    m_currentQuestTab = "main";
                    m_questTabMode    = "main";
                    m_mainQuestListMode = "stage";
                    break;

                case "special":
                    m_selectSpecialStage = questStageInfo;
                    m_currentQuestTab = "special";
                    m_questTabMode    = "special";
                    m_specialQuestListMode = "stage";
                    break;
            }

            // SetLabyrinthStage may have disabled this button for lack of money, so every regular
            // stage re-enables it.
            view.questRecieveButton.interactable = true;

            // Clearing the mode keeps it in step with the panels hidden below, so the next press
            // of any detail button opens its panel.
            m_detailButtonMode = null;
            view.questDetails.HideQuestDetail();
            view.questDetails.HideHelperDetail();
            view.questDetails.HideRareItemDetail();

            yield return view.background.SetBgImg((int)questStageInfo["area_id"]);
            yield return view.questDetails.SetQuestDetails(questStageInfo);
            modal.CloseLoading();
        }


        // Main
        private void OnClickMainSectionButton(int section)
        {
            // Each view handler starts a coroutine and returns at once.
            StartCoroutine(SetMainChapter(section));
        }
        private void OnClickMainChapterButton(JsonDictionary mainChapterInfo)
        {
            StartCoroutine(SetMainStage(mainChapterInfo));
        }
        private void OnClickMainStageButton(JsonDictionary mainStageInfo)
        {
            StartCoroutine(SetQuestDetail(mainStageInfo));
        }

        // Special
        private void OnClickSpecialChapter(JsonDictionary specialChapterInfo)
        {

            StartCoroutine(SetSpecialStage(specialChapterInfo));
        }
        private void OnClickSpecialStage(JsonDictionary specialStageInfo)
        {
            StartCoroutine(SetQuestDetail(specialStageInfo));
        }

        // Labyrinth
        private void OnClickLabyrinthButton()
        {
            StartCoroutine(SetLabyrinthStage());
        }

        /// <summary>
        /// Opens the labyrinth overlay without changing m_questTabMode, so back returns to the tab
        /// underneath. The receive button is enabled only when money covers need_resource.money;
        /// example: 500 money against 800 needed disables it.
        /// </summary>
        private IEnumerator SetLabyrinthStage()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            m_currentQuestTab = "labyrinth";

            yield return view.questDetails.SetQuestDetails(m_labyrinthInfo);

            view.header.ChangeLeftButton(PopupHeader.LeftButton.BACK);

            if(m_resource.money >= (long)m_labyrinthInfo["need_resource"].dictionary["money"])
            {
                view.questRecieveButton.interactable = true;
            }
            else
            {
                view.questRecieveButton.interactable = false;
            }

            yield return view.ShowLabyrinthStage();

            view.questDetails.HideRareItemDetail();

            modal.CloseLoading();
        }

        /// <summary>
        /// The black light backdrop and the back button both close the overlay through this method.
        /// </summary>
        private void OnClickLabyrinthBlackLight()
        {
            StartCoroutine(HideLabyrinthStage());
        }

        private IEnumerator HideLabyrinthStage()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            yield return view.HideLabyrinthStage();

            modal.CloseLoading();
        }

        private void OnClickCharacterStoryButton()
        {
            dispatcher.MoveAction<CharaStoryAction>();
        }

        /// <summary>
        /// Toggle: the first press stores "detail" and shows the panel, a second press clears the
        /// mode and hides it. A press after a rare or helper panel was opened shows the detail
        /// panel, because the mode no longer matches.
        /// </summary>
        private void OnClickDetailButton()
        {
            if(!string.IsNullOrEmpty(m_detailButtonMode) && m_detailButtonMode == "detail")
            {
                m_detailButtonMode = null;
                view.questDetails.HideQuestDetail();
                return;
            }

            m_detailButtonMode = "detail";

            view.questDetails.ShowQuestDetail();
        }

        /// <summary>
        /// The quest detail panel is hidden first in every case. The mode includes the drop number,
        /// so pressing rare 1 and then rare 2 switches the panel, and pressing rare 2 again hides
        /// it.
        /// </summary>
        private void OnClickRareDropButton(JsonDictionary rareDrop, int number)
        {
            view.questDetails.HideQuestDetail();

            if(!string.IsNullOrEmpty(m_detailButtonMode) && m_detailButtonMode == "rare" + number )
            {
                m_detailButtonMode = null;
                view.questDetails.HideRareItemDetail();
                return;
            }

            m_detailButtonMode = "rare" + number;

            view.questDetails.ShowRareItemDetail(rareDrop, number);
        }

        // TabButton
        private void OnClickMainTabButton()
        {
            // Ignored while either tab is still sliding. Otherwise both tabs start their slide to
            // the main tab, and OnFadeOutComplete closes the loading modal opened here.
            Container.Get<ModalService>().OpenLoading();

            if(isTabAnimation())return;
            m_questTabMode = "main";
            m_currentQuestTab = "main";
            view.main.tab.MoveStart(m_questTabMode);
            view.special.tab.MoveStart(m_questTabMode);
            StartCoroutine(ShowMainSelectionQuestList());
        }

        /// <summary>
        /// Reshows the main tab at the depth it was left at, using m_partId for the chapter level
        /// and m_selectMainStage for the stage level.
        /// </summary>
        private IEnumerator ShowMainSelectionQuestList()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            switch(m_mainQuestListMode)
            {
                case "chapter":
                    yield return StartCoroutine(ShowMainChapter(m_partId));
                    break;
                case "stage":
                    yield return StartCoroutine(ShowMainStage());
                    break;
                case "part":
                    yield return StartCoroutine(ShowMainPart());
                    break;
            }

            modal.CloseLoading();
        }

        private void OnClickSpecialTabButton()
        {
            // Mirrors OnClickMainTabButton for the special tab; AutoSelectSpecialQuest also calls
            // it to show the special tab.
            Container.Get<ModalService>().OpenLoading();

            if(isTabAnimation())return;
            m_questTabMode = "special";
            m_currentQuestTab = "special";
            view.main.tab.MoveStart(m_questTabMode);
            view.special.tab.MoveStart(m_questTabMode);
            StartCoroutine(ShowSpecialSelectionQuestList());
        }

        private IEnumerator ShowSpecialSelectionQuestList()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenLoading();

            switch(m_specialQuestListMode)
            {
                case "chapter":
                    // The chapter level is the top of the special tab, hence HOME and the default
                    // background.
                    view.header.ChangeLeftButton(PopupHeader.LeftButton.HOME);
                    yield return view.background.SetBgImg(0);
                    yield return view.ShowSpecialChapter(m_hasCharacters, m_labyrinthInfo);
                    break;
                case "stage":
                    yield return StartCoroutine(ShowSpecialStage());
                    break;
            }

            modal.CloseLoading();
        }

        /// <summary>
        /// Returns true if either tab reports it is moving, so both must be idle before a tab
        /// switch is accepted.
        /// </summary>
        private bool isTabAnimation()
        {
            bool isAnimation = true;

            if(!view.special.tab.getIsMove() && !view.main.tab.getIsMove())
            {
                isAnimation = false;
            }

            return isAnimation;
        }

        private void OnFadeOutComplete()
        {
            // Hides the panels of the tab that was slid away from; main has three list levels,
            // special has two.
            if(m_questTabMode == "main")
            {
                view.specialStages.SetActive(false);
                view.specialChapters.SetActive(false);
            }
            else if(m_questTabMode == "special")
            {
                view.mainStages.SetActive(false);
                view.mainChapters.SetActive(false);
                view.mainSections.SetActive(false);
            }

            Container.Get<ModalService>().CloseLoading();
        }

        // Back
        private void OnClickBackButton()
        {
            // Handled in order: an open labyrinth overlay closes back to the underlying tab;
            // otherwise the current tab steps one list level up.
            Container.Get<ModalService>().OpenLoading();

            if(m_currentQuestTab == "labyrinth")
            {
                OnClickLabyrinthBlackLight();
                // m_questTabMode is never "labyrinth", so this restores a real tab.
                m_currentQuestTab = m_questTabMode;

                if(m_questTabMode == "main")
                {
                    StartCoroutine(ShowMainSelectionQuestList());
                }
                else if(m_questTabMode == "special")
                {
                    StartCoroutine(ShowSpecialSelectionQuestList());
                }

                Container.Get<ModalService>().CloseLoading();
                return;
            }

            if(m_questTabMode == "main")
            {
                StartCoroutine(BackMainQuest());
            }
            else
            {
                StartCoroutine(BackSpecialQuest());
            }
        }
        /// <summary>
        /// Chapter goes up to part and stage goes up to chapter. At the part level no case matches
        /// and only the loading modal is closed.
        /// </summary>
        private IEnumerator BackMainQuest()
        {

            switch(m_mainQuestListMode)
            {
                case "chapter":
                    m_mainQuestListMode = "part";
                    m_questTabMode = "main";
                    m_currentQuestTab = "main";
                    yield return StartCoroutine(ShowMainPart());
                    break;

                case "stage":
                    m_mainQuestListMode = "chapter";
                    m_questTabMode = "main";
                    m_currentQuestTab = "main";
                    yield return StartCoroutine(ShowMainChapter(m_partId));
                    break;
            }

            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// The special tab has only two levels, so back always lands on the chapter list.
        /// </summary>
        private IEnumerator BackSpecialQuest()
        {

            m_specialQuestListMode = "chapter";
            m_questTabMode = "special";
            m_currentQuestTab = "special";
            view.header.ChangeLeftButton(PopupHeader.LeftButton.HOME);
            yield return view.ShowSpecialChapter(m_hasCharacters, m_labyrinthInfo);
            yield return view.background.SetBgImg(0);

            Container.Get<ModalService>().CloseLoading();
        }


        /// <summary>
        /// Saves the part and tab before any check, so a blocked attempt still updates them. Full
        /// boxes block first, the card box before the other boxes. Then the per-tab ids are saved,
        /// and the food check runs before the deck popup opens.
        /// </summary>
        private void OnClickReceiveButton()
        {
            Container.Get<ModalService>().OpenLoading();

            m_userSettingsService.currentPartId = m_partId;

            m_userSettingsService.currentQuestTab = m_currentQuestTab;

            JsonDictionary selectStageInfo = null;

            if(m_status.isOverCardBox)
            {
                dispatcher.AddPopupAction<UnitLimitErrorPopupAction>();
                Container.Get<ModalService>().CloseLoading();
                return;
            }
            else if(m_status.isOverItemBox == true || m_status.isOverRuneBox == true || m_status.isOverExpanderBox == true || m_status.isOverAccessoryBox == true || m_status.isOverArmorBox == true || m_status.isOverWeaponBox == true || m_status.isOverCostumeBox == true)
            {
                dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>();
                Container.Get<ModalService>().CloseLoading();
                return;
            }

            // The labyrinth tab saves no chapter or stage ids, and only its info is passed on.
            switch(m_currentQuestTab)
            {
            case "main":
                m_userSettingsService.lastChapterId  = (int)m_selectMainChapter["chapter_id"];
                m_userSettingsService.lastStageId    = (int)m_selectMainStage["stage_id"];
                selectStageInfo         = m_selectMainStage;
                break;

            case "special":
                m_userSettingsService.lastSpecialChapterId  = (int)m_selectSpecialChapter["special_quest_id"];
                m_userSettingsService.lastSpecialStageId    = (int)m_selectSpecialStage["stage_id"];
                selectStageInfo         = m_selectSpecialStage;
                break;

            case "labyrinth":
                selectStageInfo         = m_labyrinthInfo;
                break;
            }


            // 体力が足りない場合
            if(m_resource.maxFood < (long)selectStageInfo["need_resource"].dictionary["food"])
            {
                // Compares the stage's food cost with maxFood, the food cap, not current food.
                // Example: a cap of 100 with a cost of 120 blocks the quest.
                Container.Get<ModalService>().OpenAlert(
                    "クエスト受注不可",
                    "クエストの消費食料が食料上限を超えているため\nクエストを受注できません。"
                );
                Container.Get<ModalService>().CloseLoading();
                return;
            }

            // The tab string lets the deck popup tell which kind of quest it received.
            var args = new QuestDeckPopupAction.Args(m_decks, selectStageInfo, m_foodShop, m_currentQuestTab);

            Container.Get<ModalService>().CloseLoading();

            dispatcher.AddPopupAction<QuestDeckPopupAction>(args);
        }

        private void OnViewAdd()
        {
            Container.Get<SoundService>().Bgm.Play("map");
        }

        /// <summary>
        /// Subscribed only in setLargeBossGate's branch where the event is open.
        /// </summary>
        private void OnClickLargeBossButton()
        {
            Debug.Log("Go To LargeBoss");
            dispatcher.MoveAction<LargeBossGateAction>();
        }

        private void OnItemSelled()
        {
            // Refreshes the cached resource so later money and food checks see post-sale values.
            m_resource = this.engine.user.resource;

            if(m_currentQuestTab == "labyrinth")
            {
                // Hides the labyrinth overlay objects directly, without going through
                // HideLabyrinthStage.
                view.lightImg.SetActive(false);
                view.blackLightImg.gameObject.SetActive(false);
                view.questDetails.gameObject.SetActive(false);
            }
        }

        public void OnGlobalItemUsed(int eventType)
        {
            // Event 116 reloads the stage list being shown. Events 201, 211 and 220 to 240
            // inclusive refresh the special chapters. Any other value is ignored.
            if(eventType == 116)
            {
                StartCoroutine(SetStages());
            }
            else if(eventType == 211 ||
            (eventType >= 220
             && eventType <= 240)
             || eventType == 201)
            {
                StartCoroutine(UpdateSpecialChapters());
            }
        }

        /// <summary>
        /// When special stages are on screen, it first goes back to the special chapter list and
        /// then refetches and rebuilds that list, so the player does not stay on stages of a
        /// chapter that may have changed.
        /// </summary>
        private IEnumerator UpdateSpecialChapters()
        {
            if(m_specialQuestListMode == "stage" && m_currentQuestTab == "special")
            {
                yield return StartCoroutine(BackSpecialQuest());
            }

            yield return StartCoroutine(GetSpecialChapters());

            yield return StartCoroutine(SetSpecialChapter());
        }

        /// <summary>
        /// Exits unless some list is at stage depth, then reloads only the list on the current tab.
        /// SetMainStage and SetSpecialStage are called without autoFlg, so the first stage becomes
        /// selected again.
        /// </summary>
        private IEnumerator SetStages()
        {
            if(m_mainQuestListMode != "stage" && m_specialQuestListMode != "stage")
            {
                yield break;
            }

            if(m_mainQuestListMode == "stage" && m_currentQuestTab == "main")
            {
                yield return StartCoroutine(SetMainStage(m_selectMainChapter));
            }

            if(m_specialQuestListMode == "stage" && m_currentQuestTab == "special")
            {
                yield return StartCoroutine(SetSpecialStage(m_selectSpecialChapter));
            }

            // Runs only when a list is in stage mode, because the method returns above otherwise.
            // When it does run, it recomputes whether the player has enough money.
            if(m_currentQuestTab == "labyrinth")
            {
                yield return StartCoroutine(SetLabyrinthStage());
            }
        }

        /// <summary>
        /// Three checks set the gate. The active button appears only when the boss is released, has
        /// debuted and the event is open. The inactive button appears when the boss is released and
        /// has debuted but the event is closed. Otherwise both are hidden.
        /// </summary>
        private void setLargeBossGate()
        {
            // 配下すべての条件
            if(m_status.isLARGE_BOSS_RELEASE())
            {
                if(m_status.isLARGE_BOSS_DEBUT())
                {
                    // イベント開催中かどうか
                    if(m_status.isLARGE_BOSS_EVENT_OPEN())
                    {
                        view.largeBossButtonInActive.gameObject.SetActive(false);
                        view.largeBoss.gameObject.SetActive(true);

                        // The click subscription is made only in this branch, so the button does
                        // nothing in the other states.
                        view.largeBossButton.OnClickAsObservable()
                            .Subscribe(_ => OnClickLargeBossButton());
                    }
                    else
                    {
                        view.largeBossButtonInActive.gameObject.SetActive(true);
                        view.largeBoss.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // デビュー戦時非表示
                    view.largeBossButtonInActive.gameObject.SetActive(false);
                    view.largeBoss.gameObject.SetActive(false);
                }
            }
            else
            {
                // 未開放時非表示
                view.largeBossButtonInActive.gameObject.SetActive(false);
                view.largeBoss.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same toggle pattern as OnClickDetailButton, using the "helper" mode.
        /// </summary>
        private void OnClickHelperDetailButton()
        {
            if(!string.IsNullOrEmpty(m_detailButtonMode) && m_detailButtonMode == "helper")
            {
                m_detailButtonMode = null;
                view.questDetails.HideHelperDetail();
                return;
            }

            m_detailButtonMode = "helper";

            view.questDetails.ShowHelperDetail();
        }
        /// <summary>
        /// View追加用のパラメータクラス
        /// </summary>
        public class Args : ActionArgs
        {
            /// <summary>
            /// Read only in AutoSelectSpecialQuest, where true skips restoring the saved special
            /// stage.
            /// </summary>
            public readonly bool isEventMove;

            public Args(bool isEventMove)
            {
                this.isEventMove = isEventMove;
            }
        }
    }
}
