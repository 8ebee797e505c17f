/*
 * Holds inspector references to the quest screen's main and special tabs, their backgrounds, the
 * background and the quest title; ChangeMainTab and ChangeSpecialTab take chapter info, stage info
 * and the QuestView.
 */
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// クエスト左タブ
    /// </summary>
    public class QuestTab : MonoBehaviour
    {
        public GameObject main;
        public GameObject special;
        public GameObject mainTabBg;
        public GameObject specialTabBg;
        public Background bg;
        public QuestTitle questTitle;

        public void ChangeMainTab(JsonDictionary chapterInfo, JsonDictionary stageInfo, QuestView questView)
        {
        }

        public void ChangeSpecialTab(JsonDictionary chapterInfo, JsonDictionary stageInfo, QuestView questView)
        {
        }
    }
}
