/*
 * Displays one permanent-quest stage button with an entry animation. SetSpecialStage stores the
 * data, sets the title, disables the button, adds a new or clear icon and subscribes the click. An
 * iTween step of 0.05 s then chains to a 0.5 s turn to y rotation 0, and the end of that turn
 * raises AnimationCompleteEvent so SpecialQuest can decide the button's state.
 */
using System;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// 恒常クエストのステージ
    /// </summary>
    public class SpecialStage : MonoBehaviour
    {
        public Button specialStageButton;
        public JsonDictionary stageInfo { get; private set; }
        public Image selectImg;
        public Text title;
        public GameObject newPrefab;
        public GameObject clearPrefab;

        public event Action<SpecialStage> ClickSpecialStageEvent;
        public event Action<SpecialStage> AnimationCompleteEvent;

        #region -メソッド-
        //----ステージ情報を登録----
        public void SetSpecialStage(JsonDictionary sInfo)
        {
            //ステージ情報をセット
            this.stageInfo = sInfo;
            title.text = (string)stageInfo["quest_name"];
            // Stays disabled until SpecialQuest's animation-complete handler enables it, which
            // that handler skips for the selected stage.
            specialStageButton.interactable = false;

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
            statusIcon.transform.SetParent(transform, false);

            //ボタンイベント登録
            specialStageButton.OnClickAsObservable().Subscribe(_ =>
            {
                ClickSpecialStageEvent(this);
            });

            // 展開アニメーション
            WaitAnimation();
        }

        private void WaitAnimation()
        {
            // iTween calls RotateAnimation, and then RotateCompleteHandler, on this GameObject by
            // name, so these method names must stay in step with the strings.
            iTween.RotateTo(gameObject, iTween.Hash("time", 0.05f, "oncomplete", "RotateAnimation"));
        }
        private void RotateAnimation()
        {
            iTween.RotateTo(gameObject, iTween.Hash("y", 0f, "time", 0.5f, "oncomplete", "RotateCompleteHandler"));
        }
        private void RotateCompleteHandler()
        {
            AnimationCompleteEvent(this);
        }
        #endregion
    }
}
