/*
 * Builds the permanent quest's chapter and stage lists from JSON and relays clicks through its two
 * events, following the same flow as MainQuest. Chapter and stage buttons are instantiated, one
 * per entry, under their content transforms after the old children are destroyed. The first stage
 * is the default selection. Stage buttons start disabled, and when each one's flip animation ends,
 * the selected stage is highlighted and scrolled into view while any other is re-enabled. A stage
 * click moves the selection and refreshes every stage's highlight. All methods work synchronously
 * and return a null Coroutine.
 */
using System;
using Or.Serialization;
using UnityEngine;


namespace Brirezo.Views.Quest
{
    /// <summary>
    /// 恒常クエスト
    /// </summary>
    public class SpecialQuest : MonoBehaviour
    {
        public GameObject specialChapters;
        public GameObject specialStages;
        public Transform specialChaptersContent;
        public Transform specialStagesContent;
        public RectTransform specialStagesScroll;
        /// <summary>
        /// Its height minus specialStagesScroll's height gives the scrollable range used in
        /// OnCompleteAnimation.
        /// </summary>
        public RectTransform specialStagesContentRect;
        public GameObject specialChapterButtonPrefab;
        public GameObject specialStageButtonPrefab;
        public TabRightAnimation tab;
        private SpecialStage m_selectSpecialStage;

        public event Action<JsonDictionary> ClickSpecialChapterButton;
        public event Action<JsonDictionary> ClickSpecialStageButton;

        /// <summary>
        /// 恒常クエストを開いた時のチャプター情報表示
        /// ボタンに登録
        /// </summary>
        public Coroutine AddSpecialChaptersList(JsonCollection specialChaptersInfo)
        {
            if (specialChaptersContent.childCount != 0)
            {
                // Destroy is deferred to the end of the frame, so childCount holds steady and
                // every old chapter button is removed.
                for (int i = 0; i < specialChaptersContent.childCount; i++)
                {
                    Destroy(specialChaptersContent.GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < specialChaptersInfo.Count; i++)
            {
                var mainChapter = Instantiate(specialChapterButtonPrefab);
                mainChapter.transform.SetParent(specialChaptersContent, false);
                var chapterInfoDic = (JsonDictionary)specialChaptersInfo[i];
                mainChapter.GetComponent<SpecialChapter>().ClickSpecialChapterEvent += OnClickSpecialChapterButton;
                mainChapter.GetComponent<SpecialChapter>().SetSpecialChapter(chapterInfoDic);
            }
            return null;
        }

        private void OnClickSpecialChapterButton(SpecialChapter chapter)
        {
            // Forwards the clicked chapter's stored info dictionary.
            ClickSpecialChapterButton(chapter.chapterInfo);
        }

        /// <summary>
        /// ステージを表示
        /// </summary>
        public Coroutine AddSpecialStagesList(JsonCollection specialStagesInfo)
        {
            if (specialStagesInfo == null)
            {
                return null;
            }
            if (specialStagesContent.transform.childCount != 0)
            {
                for (int i = 0; i < specialStagesContent.childCount; i++)
                {
                    Destroy(specialStagesContent.GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < specialStagesInfo.Count; i++)
            {
                var specialStage = Instantiate(specialStageButtonPrefab);
                specialStage.transform.SetParent(specialStagesContent, false);

                var specialStageInfoDic = (JsonDictionary)specialStagesInfo[i];
                // Handlers are attached before SetSpecialStage, because that call starts the tween
                // whose end raises AnimationCompleteEvent.
                specialStage.GetComponent<SpecialStage>().AnimationCompleteEvent += OnCompleteAnimation;
                specialStage.GetComponent<SpecialStage>().ClickSpecialStageEvent += OnClickSpecialStageButton;
                specialStage.GetComponent<SpecialStage>().SetSpecialStage(specialStageInfoDic);

                if (i == 0)
                {
                    // The first stage becomes the default selection. The tween ends in a later
                    // frame, so this is set before OnCompleteAnimation reads it.
                    m_selectSpecialStage = specialStage.GetComponent<SpecialStage>();
                }
            }
            return null;
        }

        /// <summary>
        /// ステージを選択
        /// </summary>
        private void OnClickSpecialStageButton(SpecialStage stage)
        {
            // Sets the selection, then highlights and disables the stage whose stage_id entry
            // compares equal to it, un-highlights and enables the rest, and passes the clicked
            // stage's info on.
            m_selectSpecialStage = stage;
            // 選択ステージ以外を表示
            foreach (var stageObj in specialStagesContent.GetComponentsInChildren<SpecialStage>())
            {
                if ((object)m_selectSpecialStage.stageInfo["stage_id"] == (object)stageObj.stageInfo["stage_id"])
                {
                    stageObj.selectImg.gameObject.SetActive(true);
                    stageObj.specialStageButton.interactable = false;
                }
                else
                {
                    stageObj.selectImg.gameObject.SetActive(false);
                    stageObj.specialStageButton.interactable = true;
                }
            }
            ClickSpecialStageButton(stage.stageInfo);
        }

        /// <summary>
        /// ステージの選択イベント
        /// </summary>
        public Coroutine SelectSpecialStage(SpecialStage stage)
        {
            // クリックされたステージを選択状態にする。
            m_selectSpecialStage = stage;
            // Only the given stage is changed; the others keep their state and no event is raised.
            stage.specialStageButton.interactable = false;
            stage.selectImg.gameObject.SetActive(true);

            return null;
        }

        // 演出が終了したらボタンを押せるように
        private void OnCompleteAnimation(SpecialStage stage)
        {
            if ((object)m_selectSpecialStage.stageInfo["stage_id"] == (object)stage.stageInfo["stage_id"])
            {
                stage.specialStageButton.interactable = false;
                stage.selectImg.gameObject.SetActive(true);
                // Example: content 1000 high in a 400-high viewport gives a scrollable range of
                // 600.
                float ScrollContentRange = specialStagesContentRect.sizeDelta.y - specialStagesScroll.sizeDelta.y;  // Contentの大きさからスクロール枠の大きさを引いた、スクロール可能な範囲
                float stageXRange = Mathf.Abs(stage.transform.localPosition.y);    // Contentの中心を0とした時のステージまでの距離

                // A stage at y -700 is past that range, so the content stops at 600; a stage at y
                // -200 moves it to 160. With no scrollable range, the stage distance minus 40 is
                // used.
                if (0 < ScrollContentRange && ScrollContentRange < stageXRange)
                {
                    specialStagesContent.localPosition = new Vector3(specialStagesContent.localPosition.x, ScrollContentRange, specialStagesContent.localPosition.z);
                }
                else
                {
                    specialStagesContent.localPosition = new Vector3(specialStagesContent.localPosition.x, stageXRange - 40, specialStagesContent.localPosition.z);
                }
            }
            else
            {
                stage.specialStageButton.interactable = true;
                stage.selectImg.gameObject.SetActive(false);
            }
        }
    }
}
