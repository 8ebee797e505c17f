/*
 * Fills one quest book entry from a stage-info dictionary and reports selection to listeners.
 * Initialize must run first: it stores the type and info, shows whichever title, quest number,
 * episode number, lock overlay and image apply, and wires the button. Clicks on stage-like entries
 * highlight the entry and raise SelectEvent, and every click raises ClickMainStageEvent with this
 * entry. Select and Unselect drive the same highlight from outside and use its active state so
 * that they raise events only on an actual change.
 */
using System;
using Brirezo.Helpers;
using Or.Net;
using Or.Serialization;
using Or.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Views.CharaStory;

namespace Brirezo.Components
{
	/// <summary>
	/// クエストブックの選択肢１個用のコンテント
	/// </summary>
    public class QuestBookContent : MonoBehaviour
    {
        public event Action<JsonDictionary> SelectEvent;
        public event Action<JsonDictionary> SelectedEvent;
        public event Action<JsonDictionary> UnselectedEvent;

        public event Action<QuestBookContent> ClickMainStageEvent;

        public Button button;
        public ImageLazyLoader image;

        public Image selectImg;
        public Text questNumber;
        public Text title;
        public GameObject unlock;
        public GameObject episode;
        public GameObject number;
        public string contentType;

        /// <summary>
        /// Kept after Initialize so that SelectEvent and UnselectedEvent can pass the same
        /// dictionary to their listeners.
        /// </summary>
        public JsonDictionary stageInfo { get; private set; }

        public void Initialize(string type, JsonDictionary info)
        {
            contentType = type;
            stageInfo = info;

            if (stageInfo.ContainsKey("quest_name"))
            {
                title.gameObject.SetActive(true);
                title.text = (string)stageInfo["quest_name"];
            }

            if (contentType == "stage" && stageInfo.ContainsKey("stage_id"))
            {
                questNumber.gameObject.SetActive(true);
                // Only plain stages show a text number. For example, stage_id "12" gives "Quest
                // 12".
                questNumber.text = "Quest " + ((string)stageInfo["stage_id"]);
            }

            // キャラストの表示
            if (contentType == "character_stage" && stageInfo.ContainsKey("stage_id"))
            {
                episode.gameObject.SetActive(true);
                // The number template is cloned, and its sprite is picked from its own
                // EpisodeNumber list using stage_id, so "3" selects numberSprite[3]. Passing false
                // to SetParent keeps the clone's local layout under the episode container.
                GameObject numberObj = Instantiate(number);
                numberObj.GetComponent<Image>().sprite = numberObj.GetComponent<EpisodeNumber>().numberSprite[int.Parse((string)stageInfo["stage_id"])];
                numberObj.transform.SetParent(episode.transform, false);
            }

            // The lock overlay is shown only when the key exists and is false. A missing key
            // leaves the overlay as it is.
            if (stageInfo.ContainsKey("unlocked") && (bool)stageInfo["unlocked"] == false)
            {
                unlock.SetActive(true);
            }

            // メインクエスト
            switch (contentType)
            {
                case "chapter":
                    image.Load(ImageHelper.GetMainQuestTitleImagesPath((int)stageInfo["chapter_id"]));
                    break;
                case "event_chapter":
                    image.Load(ImageHelper.GetQuestBookEventChapterPath((int)stageInfo["special_quest_id"]));
                    break;
                case "character":
                    image.Load(ImageHelper.GetCharaIconPath((int)stageInfo["card_id"]));
                    break;
            }

            // Chapter and character entries get no OnClick, so clicking them neither highlights
            // them nor raises SelectEvent.
            if (contentType == "stage" || contentType == "character_stage" || contentType == "event_stage")
                    button.onClick.AddListener(OnClick);

            // Raised on every click of every content type, separately from OnClick.
            button.OnClickAsObservable().Subscribe(_ =>
            {
                if (ClickMainStageEvent != null)
                    ClickMainStageEvent(this);
            });
        }

        public void Select()
        {
            // The highlight doubles as selection state, so a repeated Select raises nothing.
            if (!selectImg.gameObject.activeSelf)
            {
                OnSelect();
                ClickMainStageEvent.Invoke(this);
                selectImg.gameObject.SetActive(true);
            }
        }

        public void Unselect()
        {
            if (selectImg.gameObject.activeSelf)
            {
                OnUnselected();
                selectImg.gameObject.SetActive(false);
            }
        }

        private void OnClick()
        {
            
            // Unlike Select, this does not check the highlight, so each click raises SelectEvent
            // again.
            OnSelect();
            selectImg.gameObject.SetActive(true);

        }

        private void OnSelect()
        {
            if (SelectEvent != null)
                SelectEvent(stageInfo);
        }

        private void OnUnselected()
        {
            if (UnselectedEvent != null)
                UnselectedEvent(stageInfo);
        }
    }
}
