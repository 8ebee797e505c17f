/*
 * Builds the main-quest lists of parts (sections), chapters and stages as child buttons from JSON
 * data, and relays their clicks outward through its three events. Each Add method instantiates a
 * prefab per entry under its content transform and subscribes to that button's event before
 * filling it in. For stages, the first entry becomes the selected stage. Every stage button starts
 * disabled, and when its flip animation ends, OnCompleteAnimation either marks it selected and
 * scrolls the list toward it or re-enables it. Clicking a stage moves the selection and refreshes
 * the highlight on every stage under the content. The methods do their work synchronously and
 * return a null Coroutine.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// メインクエストの表示
    /// </summary>
    public class MainQuest : MonoBehaviour
    {
        // ロードしたチャプターのコンテンツ
        public Transform mainChaptersContent;
        // ロードしたステージのコンテンツ
        public Transform mainStagesContent;
        // ロードした節のコンテンツ
        public Transform mainSectionContent;
        // ステージのスクロールバー
        public RectTransform mainStagesScroll;
        /// <summary>
        /// RectTransform of the stage content; OnCompleteAnimation subtracts mainStagesScroll's
        /// height from its height to find how far the list can scroll.
        /// </summary>
        public RectTransform mainStagesContentRect;
        // チャプターのボタンのプレハブ
        public GameObject mainChapterButtonPrefab;
        // ステージのボタンのプレハブ
        public GameObject mainStageButtonPrefab;
        // 節のプレハブ
        public GameObject mainSectionButtonPrefab;
        public TabLeftAnimation tab;
        // 選択中のステージ
        private MainStage m_selectMainStage;

        public event Action<int> ClickMainSectionButton;
        public event Action<JsonDictionary> ClickMainChapterButton;
        public event Action<JsonDictionary> ClickMainStageButton;

        /// <summary>
        /// 節のリスト表示
        /// </summary>
        public Coroutine AddMainSectionList(JsonCollection mainChapters)
        {
            // Creates one button per part, counting down from the first chapter's part_id to 1, so
            // the newest part is added first: part_id 3 gives buttons 3, 2, 1 in that order. Only
            // mainChapters[0] is read, so the collection needs at least one entry.
            for (int i = (int)mainChapters[0].dictionary["part_id"]; i >= 1; i--)
            {
                var mainSectionList = Instantiate(mainSectionButtonPrefab);
                mainSectionList.transform.SetParent(mainSectionContent, false);
                var sectionNumber = i;
                mainSectionList.GetComponent<MainSection>().ClickMainPartEvent += OnClickMainSectionButton;
                // Only the newest part can show a status, and coming_soon == 1 takes precedence
                // over new == 1. Every older part is initialized with status 0, which MainSection
                // shows with the clear sprite.
                if (i == (int)mainChapters[0].dictionary["part_id"])
                {
                    // ステータスアイコンが必要かどうかで分岐
                    if ((int)mainChapters[0].dictionary["coming_soon"] == 1)
                    {
                        // A coming-soon part gets a disabled button, a hidden status icon and no
                        // click subscription.
                        mainSectionList.GetComponent<MainSection>().Initialize(sectionNumber, 0, true);
                    }
                    else if ((int)mainChapters[0].dictionary["new"] == 1)
                    {
                        mainSectionList.GetComponent<MainSection>().Initialize(sectionNumber, 1);
                    }
                    else
                    {
                        mainSectionList.GetComponent<MainSection>().Initialize(sectionNumber, 0);
                    }
                }
                else
                {
                    mainSectionList.GetComponent<MainSection>().Initialize(sectionNumber, 0);
                }
            }

            return null;
        }
        private void OnClickMainSectionButton(int partId)
        {
            ClickMainSectionButton(partId);
        }

        /// <summary>
        /// チャプターの表示
        /// </summary>
        public Coroutine AddMainChaptersList(List<JsonObject> mainChaptersInfo)
        {
            if (mainChaptersInfo == null)
            {
                return null;
            }
            // Destroy is deferred to the end of the frame, so childCount holds steady during this
            // loop and every existing chapter button is removed; until then, the old buttons sit
            // alongside the new ones.
            if (mainChaptersContent.childCount != 0)
            {
                for (int i = 0; i < mainChaptersContent.childCount; i++)
                {
                    Destroy(mainChaptersContent.GetChild(i).gameObject);
                }
            }

            for (int i = 0; i < mainChaptersInfo.Count; i++)
            {
                // リストの子を動的に生成しプレハブを生成
                var mainChapter = Instantiate(mainChapterButtonPrefab);
                mainChapter.transform.SetParent(mainChaptersContent, false);
                var chapterInfoDic = mainChaptersInfo[i].dictionary;
                mainChapter.GetComponent<MainChapter>().ClickMainChapterEvent += OnClickMainChapterButton;
                mainChapter.GetComponent<MainChapter>().SetChapterInfo(chapterInfoDic);
            }

            return null;
        }
        private void OnClickMainChapterButton(MainChapter chapter)
        {
            // Forwards the clicked chapter's stored info dictionary rather than the button itself.
            ClickMainChapterButton(chapter.chapterInfo);
        }

        /// <summary>
        /// ステージの表示
        /// </summary>
        public Coroutine AddMainStages(JsonCollection mainStagesInfo)
        {
            if (mainStagesInfo == null)
            {
                return null;
            }
            if (mainStagesContent.childCount != 0)
            {
                for (int i = 0; i < mainStagesContent.childCount; i++)
                {
                    Destroy(mainStagesContent.GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < mainStagesInfo.Count; i++)
            {
                var mainStage = Instantiate(mainStageButtonPrefab);
                mainStage.transform.SetParent(mainStagesContent, false);

                // Both handlers are attached before SetMainStage, because that call starts the
                // flip tween whose end raises AnimationCompleteEvent.
                mainStage.GetComponent<MainStage>().AnimationCompleteEvent += OnCompleteAnimation;
                mainStage.GetComponent<MainStage>().ClickMainStageEvent += OnClickMainStageButton;
                var mainStageInfoDic = mainStagesInfo[i].dictionary;
                mainStage.GetComponent<MainStage>().SetMainStage(mainStageInfoDic);
                // The first stage is the default selection. The tween ends in a later frame, so
                // this assignment is in place before OnCompleteAnimation reads it.
                if (i == 0)
                {
                    m_selectMainStage = mainStage.GetComponent<MainStage>();
                }
            }
            return null;
        }
        private void OnClickMainStageButton(MainStage stage)
        {
            // After the selection is set, the loop goes through every MainStage under the content.
            // The one whose stage_id entry compares equal to the selection's is highlighted and
            // disabled, the rest are un-highlighted and re-enabled, and then the clicked stage's
            // info is passed on.
            m_selectMainStage = stage;
            // 選択ステージ以外を表示
            foreach (var stageObj in mainStagesContent.GetComponentsInChildren<MainStage>())
            {
                if ((object)m_selectMainStage.stageInfo["stage_id"] == (object)stageObj.stageInfo["stage_id"])
                {
                    stageObj.selectImg.gameObject.SetActive(true);
                    stageObj.button.interactable = false;
                }
                else
                {
                    stageObj.selectImg.gameObject.SetActive(false);
                    stageObj.button.interactable = true;
                }
            }
            ClickMainStageButton(stage.stageInfo);
        }


        /// <summary>
        /// ステージの選択イベント
        /// </summary>
        public Coroutine SelectMainStage(MainStage stage)
        {
            // クリックされたステージを選択状態にする。
            m_selectMainStage = stage;
            // Marks only the given stage as selected; other stages keep their state and
            // ClickMainStageButton is not raised.
            stage.button.interactable = false;
            stage.selectImg.gameObject.SetActive(true);

            return null;
        }

        // 演出が終了したらボタンを押せるように
        private void OnCompleteAnimation(MainStage stage)
        {
            // Runs once per stage when its flip tween ends. The selected stage stays disabled and
            // highlighted and the content is moved to bring it into view; any other stage becomes
            // clickable.
            if ((object)m_selectMainStage.stageInfo["stage_id"] == (object)stage.stageInfo["stage_id"])
            {
                stage.button.interactable = false;
                stage.selectImg.gameObject.SetActive(true);
                // Example: a content height of 1000 in a 400-high viewport gives a scrollable
                // range of 600.
                float ScrollContentRange = mainStagesContentRect.sizeDelta.y - mainStagesScroll.sizeDelta.y;  // Contentの大きさからスクロール枠の大きさを引いた、スクロール可能な範囲
                float stageXRange = Mathf.Abs(stage.transform.localPosition.y);    // Contentの中心を0とした時のステージまでの距離

                // A stage at y -700 lies past that range, so the content is clamped at 600; a
                // stage at y -200 gives 200 - 40 = 160. When the content fits the viewport the
                // range is 0 or less, and the stage distance minus 40 is used as it is.
                if (0 < ScrollContentRange && ScrollContentRange < stageXRange)
                {
                    mainStagesContent.localPosition = new Vector3(mainStagesContent.localPosition.x, ScrollContentRange, mainStagesContent.localPosition.z);
                }
                else
                {
                    mainStagesContent.localPosition = new Vector3(mainStagesContent.localPosition.x, stageXRange - 40, mainStagesContent.localPosition.z);
                }
            }
            else
            {
                stage.button.interactable = true;
                stage.selectImg.gameObject.SetActive(false);
            }
        }
    }
}
