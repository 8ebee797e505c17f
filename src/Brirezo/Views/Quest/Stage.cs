/*
 * Holds one main stage's data and button state. SetMainStage disables the button, stores the info
 * dictionary, and copies stage_id, area_id and quest_id into properties. It then writes the title
 * and quest number and sets the status icon to a new or clear sprite, loaded from an asset bundle
 * through the AssetLoadService resolved from the DI container.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Views.Quest
{
    public class Stage : MonoBehaviour
    {
        public int stageId { get; private set; }
        public int areaId { get; private set; }
        public int questId { get; private set; }
        public Button mainStageButton;
        public JsonDictionary stageInfo { get; private set; }
        public Image selectImg;
        public Image statusIcon;
        public Text questNumber;
        public Text title;

        #region -メソッド-
        //----ステージ情報を登録----
        public void SetMainStage(JsonDictionary sInfo)
        {
            //ステージのボタンをnon-interactableにする
            mainStageButton.interactable = false;

            //ステージ情報をセット
            SetStageInfo(sInfo);
            SetStageId((int)stageInfo["stage_id"]);
            SetAreaId((int)stageInfo["area_id"]);
            SetQuestId((int)stageInfo["quest_id"]);

            // ステージタイトル
            title.text = (string)stageInfo["quest_name"];
            questNumber.text = "Quest " + (string)stageInfo["stage_id"];

            // The service is fetched from Container on each call; the sprite is either new.png or
            // clear.png under the QuestView tab folder.
            var manager = Container.Get<AssetLoadService>();
            var path = "Views/QuestView/tab/";

            if ((int)stageInfo["new"] == 1)
            {
                statusIcon.sprite = manager.LoadBundleAsset<Sprite>(path + "new.png");
            }
            else
            {
                statusIcon.sprite = manager.LoadBundleAsset<Sprite>(path + "clear.png");
            }
        }

        // RotateTo終了時に呼ばれるメソッド
        private void RotateCompleteHandler()
        {
            // Re-enables the button; its name matches the method string the stage views pass to
            // iTween as the oncomplete callback.
            mainStageButton.interactable = true;
        }

        private void SetStageInfo(JsonDictionary sInfo)
        {
            this.stageInfo = sInfo;
        }
        private void SetStageId(int sId)
        {
            this.stageId = sId;
        }
        private void SetAreaId(int aId)
        {
            this.areaId = aId;
        }

        private void SetQuestId(int qId)
        {
            this.questId = qId;
        }
        #endregion

    }
}
