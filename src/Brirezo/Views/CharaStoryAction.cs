/*
 * Runs the character story screen. On load it restores the saved sort and job filter, fetches the
 * character quest list, the decks and a food shop lineup over RPC, builds the character grid, and
 * reopens the last chosen character and stage if one was stored. m_mode switches between "chara",
 * which shows the grid, and "stage", which shows one character's stages with an open book and
 * quest details. View events start coroutines that reload stages or reorder and hide grid entries,
 * and each step writes its choices into the shared user settings object, which OnViewRemove saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniLinq;
using Or.DI;
using Or.UI;
using Or.Serialization;

using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Types;
using Brirezo.Commands;

using Brirezo.Views.CharaStory;

namespace Brirezo.Views
{
    public class CharaStoryAction : Brirezo.Core.Action<CharaStoryView>
    {
        /// <summary>
        /// Entries from the character quest RPC; each one is read for card_no, card_name,
        /// honor_name, fullname, card_id and job_id further down.
        /// </summary>
        private JsonCollection m_quests;
        /// <summary>
        /// Stages of the selected character; SetCharaStage replaces them on each character change.
        /// </summary>
        private JsonCollection m_stages;
        /// <summary>
        /// Filled once on load and passed unchanged to the deck popup when a quest is accepted.
        /// </summary>
        private JsonCollection m_decks;
        private JsonDictionary m_foodShops;
        /// <summary>
        /// A value of 0 means no job filter; Filter then shows every character.
        /// </summary>
        private int m_selectJobId;
        /// <summary>
        /// Decides what the back button does: "chara" leaves the screen, while any other value
        /// returns to the grid.
        /// </summary>
        private string m_mode = "chara";
        private SortType[] m_sortTypes = new SortType[] { SortType.CARD_NO, SortType.CARD_NAME };
        private SortType m_selectSortType = SortType.CARD_NO;
        /// <summary>
        /// Empty until SetCharacters reads the grid's Character children, so filtering or sorting
        /// before that touches nothing.
        /// </summary>
        private List<Character> m_chara = new List<Character>();
        /// <summary>
        /// Card numbers of entries with an empty honor_name; m_cardExNo holds those with one. Both
        /// are sorted in place when sorting by number.
        /// </summary>
        private List<int> m_cardNo = new List<int>();
        private List<int> m_cardExNo = new List<int>();
        /// <summary>
        /// Holds the name of every entry, honor or not, so it has one name per grid entry for the
        /// name sort.
        /// </summary>
        private List<string> m_cardName = new List<string>();
        private UserSettingsService m_setting;
        private JsonDictionary m_selectStageInfo;
        private JsonDictionary m_selectCharaQuest;
        /// <summary>
        /// Holds "rare" plus the number of the rare item detail that is open, or null when none is
        /// shown.
        /// </summary>
        private string m_detailButtonMode;

        /// <summary>
        /// The order matters: data must be fetched before SetCharacters builds the grid from
        /// m_quests, and AutoSelectQuest needs m_chara filled.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var sound = Container.Get<SoundService>();
            yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.CHARACTER_STORY));

            m_setting = engine.userSettings;
            m_setting.lastQuestMode = "character_story";
            m_selectJobId = m_setting.cardFilterJobIdCharaStory;
            m_selectSortType = (SortType) m_setting.cardSortTypeCharaStory;

            yield return StartCoroutine(SetListener());

            yield return StartCoroutine(GetCharacters());
            yield return StartCoroutine(GetDecks());
            yield return StartCoroutine(GetFoodShop());
            yield return StartCoroutine(SetCharacters());

            yield return StartCoroutine(AutoSelectQuest());
        }

        /// <summary>
        /// A stored card number of 0 means there is no previous selection to restore.
        /// </summary>
        private IEnumerator AutoSelectQuest()
        {
            if(m_setting.lastCharacterStoryCardNo == 0)
            {
                yield break;
            }

            // The honor test picks the variant that matches the stored extra flag. With the flag
            // true and a non-empty honor_name, IsNullOrEmpty gives false, false == true is false,
            // and the negation gives true, so the EX entry matches.
            var charaQuest = m_chara.Where(i => (int)i.charaInfo["card_no"] == m_setting.lastCharacterStoryCardNo && !(string.IsNullOrEmpty((string)i.charaInfo["honor_name"]) == m_setting.characterStoryExtraFlg)).FirstOrDefault();
            if(charaQuest == null)
            {
                yield break;
            }

            var selectChara = m_chara.Where(i => (int)i.charaInfo["card_no"] == m_setting.lastCharacterStoryCardNo && !(string.IsNullOrEmpty((string)i.charaInfo["honor_name"]) == m_setting.characterStoryExtraFlg)).FirstOrDefault();
            // Job id 0 clears the job filter and saves it, so the restored character is not
            // hidden.
            yield return StartCoroutine(OnFilter(m_selectSortType, 0));
            yield return StartCoroutine(SetCharaStage(selectChara));
            // Falls back to the first stage when no stage is stored, when
            // characterStoryFirstAttained is set, or when the stored id is not in the freshly
            // loaded list.
            if (m_setting.lastCharacterStoryStageId == 0)
            {
                m_selectStageInfo = m_stages[0].dictionary;
            }
            else if (m_setting.characterStoryFirstAttained)
            {
                m_selectStageInfo = m_stages[0].dictionary;
            }
            else
            {
                m_selectStageInfo = (JsonDictionary)m_stages.Where(i => (int)i.dictionary["stage_id"] == m_setting.lastCharacterStoryStageId).FirstOrDefault();
                if (m_selectStageInfo == null)
                {
                    m_selectStageInfo = m_stages[0].dictionary;
                }
            }
            // Looks up the Stage component whose stage_id matches, so the view can mark it as
            // selected.
            var charaStage = view.boxes.stageContent.gameObject.GetComponentsInChildren<Stage>().Where(i => i.stageInfo["stage_id"] == m_selectStageInfo["stage_id"]).FirstOrDefault();
            yield return view.boxes.SelectStage(charaStage);
            yield return StartCoroutine(ShowCharaStage());
        }

        private IEnumerator GetCharacters()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Quest.Characters(), response);

            m_quests = response.result.collection;

            // Splits card numbers by whether honor_name is set, so the number sort can place plain
            // cards before EX cards.
            foreach(JsonDictionary dic in m_quests)
            {
                if (!string.IsNullOrEmpty((string) dic["honor_name"]))
                {
                    m_cardExNo.Add((int) dic["card_no"]);
                }
                else
                {
                    m_cardNo.Add((int) dic["card_no"]);
                }
                m_cardName.Add((string) dic["card_name"]);
            }
        }

        private IEnumerator GetDecks()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Deck.GetAll(), response);

            m_decks = response.result.collection;
        }

        private IEnumerator GetFoodShop()
        {
            var response = engine.rpc.ObtainResponse();
            // Only one shop id is requested; the resulting dictionary is handed to the deck popup.
            var shopId = new int[] { 1000 };
            yield return engine.rpc.CallWait(Resource.GetShopLineup(shopId), response);
            m_foodShops = response.result.dictionary;
        }

        private IEnumerator SetCharacters()
        {
            yield return view.boxes.AddCharactersList(m_quests);
            // m_chara follows the child order at this moment; later sorting moves transforms but
            // leaves this list's order unchanged.
            m_chara = view.boxes.charaContent.GetComponentsInChildren<Character>().ToList();
            yield return StartCoroutine(ShowCharacters());
        }

        /// <summary>
        /// Returns to grid mode by hiding the details, closing the book and showing the title
        /// image, then reapplies the current sort and filter. OnFilter opens and closes its own
        /// loading modal inside this one.
        /// </summary>
        private IEnumerator ShowCharacters()
        {
            Container.Get<ModalService>().OpenLoading();
            m_mode = "chara";

            view.details.HideQuestDetails();
            view.books.SetCloseBook();

            view.titleImg.gameObject.SetActive(true);
            view.titleText.gameObject.SetActive(false);
            view.nameGroup.SetActive(false);

            yield return StartCoroutine(OnFilter(m_selectSortType, m_selectJobId));
            yield return view.boxes.ShowCharaBox();
            view.filterButton.buttonUI.interactable = true;
            // The filter button is active only in grid mode; SetCharaStage disables it.
            view.filterButton.GetComponent<StateImage>().state = "select";

            Container.Get<ModalService>().CloseLoading();
        }

        private IEnumerator SetListener()
        {
            view.recieveButton.OnClickAsObservable().Subscribe(_ => OnClickRecieveButton());

            view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());

            view.filterButton.buttonUI.OnClickAsObservable().Subscribe(_ => OnClickSortButton());
            view.boxes.ClickCharacterButtonEvent += OnClickCharaButton;
            view.details.ClickRareItemButton += OnClickRareItem;
            view.boxes.ClickStageButtonEvent += OnClickStageButton;

            view.books.CompleteAnimationEvent += OnBookAnimationComplete;
            yield break;
        }

        private void OnClickCharaButton(Character chara)
        {
            StartCoroutine(SetCharaStage(chara));
        }

        /// <summary>
        /// Loads the stages for the character's card_id and selects the first one, so the RPC
        /// result must hold at least one stage.
        /// </summary>
        private IEnumerator SetCharaStage(Character chara)
        {
            Container.Get<ModalService>().OpenLoading();
            m_selectCharaQuest = chara.charaInfo;
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Quest.CharacterStages((int)chara.charaInfo["card_id"]), response);
            m_stages = response.result.collection;
            yield return view.boxes.AddStages(m_stages);
            m_selectStageInfo = m_stages[0].dictionary;
            yield return StartCoroutine(ShowCharaStage());
            view.filterButton.buttonUI.interactable = false;
            view.filterButton.GetComponent<StateImage>().state = "unselect";
            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// EX characters, those with an honor_name, show the name group with an "EX" staff number.
        /// Other characters show fullname and card number in the title text.
        /// </summary>
        private IEnumerator ShowCharaStage()
        {
            Container.Get<ModalService>().OpenLoading();
            m_mode = "stage";

            view.titleImg.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty((string)m_selectCharaQuest["honor_name"]))
            {
                view.titleText.gameObject.SetActive(false);
                view.honorName.text = (string)m_selectCharaQuest["honor_name"];
                view.cardName.text = (string)m_selectCharaQuest["card_name"];
                view.staffNumber.text = "社員番号 EX" + (string)m_selectCharaQuest["card_no"];
                view.nameGroup.SetActive(true);
            }
            else
            {
                view.nameGroup.SetActive(false);
                view.titleText.text = (string)m_selectCharaQuest["fullname"] + " 社員番号" + (string)m_selectCharaQuest["card_no"];
                view.titleText.gameObject.SetActive(true);
            }
            // Details are filled before the book opens; OnBookAnimationComplete shows them once
            // the animation finishes.
            yield return view.details.SetQuestDetails(m_selectStageInfo);
            yield return view.books.SetOpenBook(m_selectCharaQuest);

            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// Changing the stage closes any open rare item detail, so no detail from the old stage
        /// stays on screen.
        /// </summary>
        private void OnClickStageButton(Stage stage)
        {
            m_selectStageInfo = stage.stageInfo;
            m_detailButtonMode = null;
            view.details.HideRareItemDetail();
            stage.SelectStage();
            StartCoroutine(ShowCharaStage());
        }

        /// <summary>
        /// Toggles the detail for each item slot. Clicking item 2 sets "rare2" and shows it;
        /// clicking 2 again hides it; clicking 3 while "rare2" is open switches to "rare3".
        /// </summary>
        private void OnClickRareItem(JsonDictionary item, int number)
        {
            if (!string.IsNullOrEmpty(m_detailButtonMode) && m_detailButtonMode == "rare" + number)
            {
                m_detailButtonMode = null;
                view.details.HideRareItemDetail();
            }
            else
            {
                m_detailButtonMode = "rare" + number;
                view.details.ShowRareItemDetail(item, number);
            }
        }

        private void OnClickRecieveButton()
        {
            // The button stays disabled while the checks run. Each early exit turns it back on,
            // either here or in a popup's callback.
            view.recieveButton.interactable = false;
            var status = engine.user.status;
            // A full card box is checked first and gets its own popup; the other box limits share
            // the item box popup.
            if (status.isOverCardBox)
            {
                dispatcher.AddPopupAction<UnitLimitErrorPopupAction>(null, null, r => view.recieveButton.interactable = true);
                return;
            }

            if (status.isOverItemBox ||
                status.isOverRuneBox ||
                status.isOverExpanderBox ||
                status.isOverAccessoryBox ||
                status.isOverArmorBox ||
                status.isOverWeaponBox ||
                status.isOverCostumeBox)
            {
                dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>(null, null, r => view.recieveButton.interactable = true);
                return;
            }

            // The selection is saved before the food check, so a rejected quest is still restored
            // on the next visit.
            m_setting.lastCharacterStoryCardNo = (int) m_selectCharaQuest["card_no"];
            m_setting.lastCharacterStoryStageId = (int) m_selectStageInfo["stage_id"];
            // The extra flag is set from the stage's need_card_honor_code; AutoSelectQuest later
            // uses it to choose the EX or the plain variant of the card.
            if (m_selectStageInfo.ContainsKey("need_card_honor_code") && !string.IsNullOrEmpty((string)m_selectStageInfo["need_card_honor_code"]))
            {
                m_setting.characterStoryExtraFlg = true;
            }
            else
            {
                m_setting.characterStoryExtraFlg = false;
            }

            // Blocks the quest when the stage's food cost is above the user's food cap. For
            // example, a maxFood of 100 against a need of 120 shows the alert.
            if (engine.user.resource.maxFood < (long)m_selectStageInfo["need_resource"].dictionary["food"])
            {
                Container.Get<ModalService>().OpenAlert("クエスト受注不可",
                    "クエストの消費食料が食料上限を超えているため\nクエストを受注できません。", null, true, 0.8f);
                Container.Get<ModalService>().CloseLoading();
                view.recieveButton.interactable = true;
                return;
            }

            var args = new QuestDeckPopupAction.Args(m_decks, m_selectStageInfo, m_foodShops, "character_story");
            dispatcher.AddPopupAction<QuestDeckPopupAction>(args);
            view.recieveButton.interactable = true;
        }

        private void OnClickBackButton() 
        {
            // In grid mode the back button leaves to the quest screen; in stage mode it goes back
            // to the grid.
            if (m_mode == "chara")
            {
                engine.userSettings.lastQuestMode = "quest";
                dispatcher.MoveAction<QuestAction>();
                return;
            }

            StartCoroutine(ShowCharacters());
        }

        private void OnClickCloseButton()
        {
            engine.userSettings.lastQuestMode = "quest";
            dispatcher.MoveAction<QuestAction>();
        }

        private void OnBookAnimationComplete()
        {
            view.details.ShowQuestDetails();
        }

        private void OnViewAdd()
        {
            Container.Get<SoundService>().Bgm.Play("story");
        }

        private void OnViewRemove()
        {
            m_setting.Save();
        }

        /// <summary>
        /// Decide closes the popup, reapplies the filter and plays the tab sound. Cancel only
        /// closes the popup.
        /// </summary>
        private void OnClickSortButton()
        {
            var args = new CardFilterPopupAction.Args(m_sortTypes, m_selectSortType, m_selectJobId);
            dispatcher.AddPopupAction<CardFilterPopupAction>(
                args,
                (action) =>
                {
                    var cardFilterPopupAction = (CardFilterPopupAction)action;
                    cardFilterPopupAction.OnDecide += (sortType, filteringJobId) =>
                    {
                        dispatcher.RemoveAction(action);
                        StartCoroutine(OnFilter(sortType, filteringJobId));
                        Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
                    };
                    cardFilterPopupAction.OnCancel += () =>
                    {
                        dispatcher.RemoveAction(action);
                    };
                });
        }

        /// <summary>
        /// Saves the sort and job choice, toggles visibility through Filter, and then reorders the
        /// grid's transforms.
        /// </summary>
        private IEnumerator OnFilter(SortType sortType, int filteringJobId)
        {
            Container.Get<ModalService>().OpenLoading();
            m_selectSortType = sortType;
            m_selectJobId = filteringJobId;
            m_setting.cardSortTypeCharaStory = (int)sortType;
            m_setting.cardFilterJobIdCharaStory = filteringJobId;
            yield return StartCoroutine(Filter());

            switch (m_selectSortType)
            {
                case SortType.CARD_NO:
                    // Both lists stay sorted after this. Each matching Character is moved to the
                    // last sibling in turn, so plain cards end in ascending order followed by EX
                    // cards. For example, plain cards 5 and 2 with EX card 3 end up in the order
                    // 2, 5, EX 3.
                    m_cardNo.Sort();
                    m_cardExNo.Sort();
                    foreach (int no in m_cardNo)
                    {
                        m_chara.Where(j => (int)j.charaInfo["card_no"] == no && string.IsNullOrEmpty((string)j.charaInfo["honor_name"])).FirstOrDefault().transform.SetSiblingIndex(m_chara.Count - 1);
                    }
                    foreach (int no in m_cardExNo)
                    {
                        m_chara.Where(j => (int)j.charaInfo["card_no"] == no && !string.IsNullOrEmpty((string)j.charaInfo["honor_name"])).FirstOrDefault().transform.SetSiblingIndex(m_chara.Count - 1);
                    }
                    break;
                case SortType.CARD_NAME:
                    m_cardName.Sort();
                    var tempList = new List<string>();
                    var excludeList = new List<string>();
                    // After sorting, the two listed names are moved to the end while all other
                    // names keep their order.
                    foreach (var name in m_cardName)
                    {
                        if (name == "アークセチア" || name == "アークドラジア")
                        {
                            excludeList.Add(name);
                            continue;
                        }
                        tempList.Add(name);
                    }
                    tempList.AddRange(excludeList);
                    var nameList = tempList;
                    var max = m_chara.Count;
                    var cnt = 0;
                    int index = 0;
                    var similars = new List<int>();
                    // For each sorted position cnt, finds the first unused Character with that
                    // name and moves it to sibling cnt. similars records the used m_chara indices,
                    // so duplicate names map to different characters. For example, m_chara [B, A,
                    // A] gives index 1 at position 0, index 2 at position 1 and index 0 at
                    // position 2.
                    while(cnt < max)
                    {
                        index = 0;
                        foreach (var j in m_chara)
                        {
                            bool has = false;
                            foreach(var n in similars)
                            {
                                if(index == n)
                                {
                                    has = true;
                                }
                            }

                            if (!has && (string)j.charaInfo["card_name"] == nameList[cnt])
                            {
                                m_chara[index].transform.SetSiblingIndex(cnt);
                                similars.Add(index);
                                cnt++;
                                break;
                            }
                            index++;
                        }
                    }
                    break;
            }
            // Passes the current sort and job to the filter button so it shows them.
            view.filterButton.filteringJobId = m_selectJobId;
            view.filterButton.sortType = m_selectSortType;
            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// With a job id set, only characters whose job_id matches stay active; with 0, all
        /// characters are shown.
        /// </summary>
        private IEnumerator Filter()
        {
            if (m_selectJobId != 0)
            {
                foreach (var chara in m_chara)
                {
                    if ((int)chara.charaInfo["job_id"] == m_selectJobId)
                    {
                        chara.gameObject.SetActive(true);
                    }
                    else
                    {
                        chara.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (var chara in m_chara)
                {
                    chara.gameObject.SetActive(true);
                }
            }
            yield break;
        }
    }
}
