/*
 * Fills one stage button from a JSON entry, draws its stage_id as digit images, and plays a
 * rotation when the button is created. SetStage keeps the button disabled during the 0.5 s
 * rotation. OnCompleteAnimation then re-enables it and raises CompleteAnimationEvent, so the owner
 * can disable the selected stage again. Clicks go out through ClickStageButtonEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Or.Serialization;

namespace Brirezo.Views.CharaStory
{
    public class Stage : MonoBehaviour
    {
        public Button stageButton;
        public Text stageName;
        public GameObject episode;
        public GameObject newPrefab;
        public GameObject clearPrefab;
        public GameObject numberPrefab;

        public JsonDictionary stageInfo { get; private set; }

        private Action<Stage> m_click_stage_button_event;
        public event Action<Stage> ClickStageButtonEvent
        {
            add
            {
                m_click_stage_button_event += value;
            }
            remove
            {
                m_click_stage_button_event -= value;
            }
        }

        private Action<Stage> m_complete_stage_animation_event;
        public event Action<Stage> CompleteAnimationEvent
        {
            add
            {
                m_complete_stage_animation_event += value;
            }
            remove
            {
                m_complete_stage_animation_event -= value;
            }
        }

        public void SetStage(JsonDictionary info)
        {
            stageInfo = info;

            stageName.text = (string)stageInfo["quest_name"];

            GameObject component = null;
            if ((int)stageInfo["new"] == 1)
            {
                component = Instantiate(newPrefab);
            }
            else
            {
                component = Instantiate(clearPrefab);
            }
            component.transform.SetParent(base.transform, false);

            // Each decimal digit of stage_id becomes one numberPrefab image, so stage 305 gives
            // three images showing 3, 0 and 5. Each digit indexes numberSprite directly, so the
            // array is read at indexes 0 to 9.
            string str = stageInfo["stage_id"].ToString();
            for (int i = 0; i < str.Length; i++)
            {
                var numberObj = Instantiate(numberPrefab);
                GameObject gameObject = numberObj.gameObject;

                int index = int.Parse(str[i].ToString());

                // The sprite comes from the new instance's own EpisodeNumber component.
                gameObject.GetComponent<Image>().sprite = numberObj.gameObject.GetComponent<EpisodeNumber>().numberSprite[index];
                gameObject.transform.SetParent(episode.transform, false);
            }

            // Each SetStage call adds another click subscription, so it is meant to be called once
            // per button.
            stageButton.OnClickAsObservable().Subscribe(_ => {
                this.OnClickStageButton();
            });

            this.OnAnimation();
        }

        private void OnClickStageButton()
        {
            m_click_stage_button_event.Invoke(this);
        }

        private void OnAnimation()
        {
            this.stageButton.interactable = false;

            // Rotates to y = 0 over 0.5 s, and the oncomplete finds OnCompleteAnimation by its
            // name.
            iTween.RotateTo(this.gameObject, iTween.Hash(
                "y", 0f,
                "time", 0.5f,
                "oncomplete", "OnCompleteAnimation"));
        }

        private void OnCompleteAnimation()
        {
            this.stageButton.interactable = true;

            // Invoke needs a handler; Boxes attaches both of its handlers before SetStage starts
            // the rotation.
            m_complete_stage_animation_event.Invoke(this);
        }

        /// <summary>
        /// Disables the button and tints every digit image of the stage number to mark it as
        /// selected.
        /// </summary>
        public void SelectStage()
        {
            this.stageButton.interactable = false;
            int childCount = this.episode.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject gameObject = this.episode.transform.GetChild(i).gameObject;
                gameObject.GetComponent<Image>().color = new Vector4(0.784f, 1f, 0, 0.8f);
            }
        }
    }
}
