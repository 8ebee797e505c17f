/*
 * Displays one main-quest stage button and animates its entry. SetMainStage stores the stage data,
 * fills in the title and quest number, adds a new or clear icon, subscribes the click and disables
 * the button. A short iTween step then chains to a 0.5 s turn to y rotation 0, and the end of that
 * turn raises AnimationCompleteEvent so MainQuest can decide whether the button becomes clickable.
 */
using System;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// クエストのステージ
    /// </summary>
    public class MainStage : MonoBehaviour
    {
        public Button button;
        public JsonDictionary stageInfo { get; private set; }
        public Image selectImg;
        public Text questNumber;
        public Text title;
        public GameObject newPrefab;
        public GameObject clearPrefab;

        public event Action<MainStage> ClickMainStageEvent;
        public event Action<MainStage> AnimationCompleteEvent;


        /// <summary>
        /// ステージ情報を登録
        /// </summary>
        public void SetMainStage(JsonDictionary sInfo)
        {
            // ステージ情報をセット
            this.stageInfo = sInfo;
            // Stays disabled until the entry animation ends; MainQuest's completion handler
            // re-enables it unless this is the selected stage.
            button.interactable = false;
            title.text = (string)stageInfo["quest_name"];
            questNumber.text = "Quest " + (string)stageInfo["stage_id"];

            // アイコンの表示をnewか、ステージクリア済みかどうかで分岐
            GameObject statusIcon = null;
            if ((int)stageInfo["new"] == 1)
            {
                statusIcon = Instantiate(newPrefab);
            }
            else
            {
                statusIcon = Instantiate(clearPrefab);
            }
            // Passing false keeps the icon prefab's local layout under this stage instead of
            // keeping its world position.
            statusIcon.transform.SetParent(transform, false);

            // ボタンイベント登録
            button.OnClickAsObservable().Subscribe(_ =>
            {
                ClickMainStageEvent(this);
            });

            // 展開アニメーション待機
            WaitAnimation();
        }
        private void WaitAnimation()
        {
            // Only a 0.05 s duration is given. iTween then calls RotateAnimation, and after that
            // RotateCompleteHandler, on this GameObject by name, so renaming these methods breaks
            // the chain.
            iTween.RotateTo(gameObject, iTween.Hash("time", 0.05f, "oncomplete", "RotateAnimation"));
        }

        /// <summary>
        /// 展開アニメーション
        /// </summary>
        private void RotateAnimation()
        {
            iTween.RotateTo(gameObject, iTween.Hash("y", 0f, "time", 0.5f, "oncomplete", "RotateCompleteHandler"));
        }

        private void RotateCompleteHandler()
        {
            AnimationCompleteEvent(this);
        }
    }
}
