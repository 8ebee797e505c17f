/*
 * Shows one permanent-quest chapter button. SetSpecialChapter stores the data, loads the title
 * image by special_quest_id, adds a new or clear icon under this object, and subscribes the button
 * so that a click raises ClickSpecialChapterEvent with this chapter.
 */
using System;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// 恒常クエストのチャプター
    /// </summary>
    public class SpecialChapter : MonoBehaviour
    {
        public Button button;
        public JsonDictionary chapterInfo { get; private set; }
        public Image titleImg;
        

        public GameObject newPrefab;
        public GameObject clearPrefab;

        public event Action<SpecialChapter> ClickSpecialChapterEvent;

        public void SetSpecialChapter(JsonDictionary dic)
        {
            this.chapterInfo = dic;

            titleImg.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetEventQuestTitleImagesPath((int)chapterInfo["special_quest_id"]));

            // アイコンの表示をnewかどうかで分岐
            GameObject statusIcon = null;
            // Any new value other than 1 shows the clear icon.
            if ((int)dic["new"] == 1)
            {
                statusIcon = Instantiate(newPrefab);
            }
            else
            {
                statusIcon = Instantiate(clearPrefab);
            }
            statusIcon.transform.SetParent(transform, false);

            // ボタンイベント登録
            button.OnClickAsObservable().Subscribe(_ =>
            {
                ClickSpecialChapterEvent(this);
            });
        }
    }
}
