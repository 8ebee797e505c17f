/*
 * Sets the quest header to either a text title or an image. The text setters hide the image, write
 * the title and show the text, and SetTitleImg does the reverse. Chapter and part numbers are
 * written in kanji numerals by toKansuji, inside a 第…章 or 第…部 frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// チャプターを選択した時に表示される
    /// </summary>
    public class QuestTitle : MonoBehaviour
    {
        public Text titleText;
        public Image titleImg;

        [SerializeField]
        string[] m_sectionTitle;   // 部のタイトルは決まってるので配列で持つ
        
        /// <summary>
        /// チャプターのタイトルをセットする。
        /// </summary>
        public void SetChapterTitleText(JsonDictionary chapterInfo)
        {
            titleImg.gameObject.SetActive(false);

            if (chapterInfo.ContainsKey("chapter_id"))  // メインクエストのチャプタータイトル
            {
                int chapterId = (int)chapterInfo["chapter_id"];
                // Example: chapter_id 13 is shown as 第三章. An id of 10 is not reduced and shows as
                // 第十章, while 20 gives 0 and shows as 第零章.
                if ((int)chapterInfo["chapter_id"] > 10)    // 10より大きいIDは10で割った余りを章番号として表示する
                {
                    chapterId = (int)chapterInfo["chapter_id"] % 10;
                }
                titleText.text = "第" + toKansuji(chapterId) + "章 " + (string)chapterInfo["chapter_name"];
            }
            else if (chapterInfo.ContainsKey("special_quest_id")) // 恒常クエストの場合
            {
                if (chapterInfo.ContainsKey("quest_name")) // quest_nameを持っている場合はそれを表示
                {
                    titleText.text = (string)chapterInfo["quest_name"];
                }
                else  // それ以外は恒常クエスト名を表示
                {
                    titleText.text = (string)chapterInfo["special_quest_name"];
                }
            }

            else    // それ以外の場合
            {
                titleText.text = (string)chapterInfo["quest_name"];

            }
            titleText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Questタイトルをセットする
        /// </summary>
        public Coroutine SetTitleImg()
        {
            titleText.gameObject.SetActive(false);
            titleImg.gameObject.SetActive(true);

            return null;
        }


        /// <summary>
        /// 部のタイトルをセットする
        /// </summary>
        public Coroutine SetSectionTitleText(int partId)
        {
            titleImg.gameObject.SetActive(false);

            // partId is 1-based: part 2 reads m_sectionTitle[1], so the array needs at least
            // partId entries.
            titleText.text = "第" + toKansuji(partId) + "部 " + m_sectionTitle[partId - 1];

            titleText.gameObject.SetActive(true);
            return null;
        }

        /// <summary>
        /// 数字を漢数字に変更するメソッド
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string toKansuji(int number)
        {
            // ゼロの場合は特例
            if (number == 0)
            {
                return "零";
            }
            // Digits are read lowest first and each piece is prepended, so the string grows from
            // the right. A negative input skips the loop and returns an empty string.
            string[] placesStr = { string.Empty, "十", "百", "千" };
            string[] bigPlacesStr = { string.Empty, "万", "億", "兆", "京" };
            string[] rawStr = { string.Empty, "一", "二", "三", "四", "五", "六", "七", "八", "九" };
            string wkStr = string.Empty;
            int currentPlace = 0; // 0[一の位]から加算させる

            while (number > 0)
            {
                int quo = currentPlace % 4; // [placesStr]用
                int rem = number % 10;

                // 万、億、兆、京
                if (quo == 0 && number % 10000 > 0)
                {
                    // A group's unit is added only when that four-digit group is not all zero, so
                    // 100000000 gives 一億 rather than 一億万.
                    wkStr = bigPlacesStr[currentPlace / 4] + wkStr;
                }

                // 一の位以外で１の場合（一千 ではなく 千と表記）
                if (quo != 0 && (rem == 1))
                {
                    // Example 1200: the hundreds digit 2 adds 二百, then the thousands digit 1 adds
                    // only 千, giving 千二百. A 1 in the ones place still prints 一, so 21 gives 二十一.
                    wkStr = placesStr[quo] + wkStr;
                }

                // 0以外なら
                else if (rem != 0)
                {
                    wkStr = rawStr[rem] + placesStr[quo] + wkStr;
                }

                // 次の位へ
                currentPlace++;
                number /= 10;
            }
            return wkStr;
        }
    }
}
