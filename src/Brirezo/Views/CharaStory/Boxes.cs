/*
 * Holds the two list panels of the character story screen, one of character buttons and one of
 * stage buttons, and shows one of them at a time. AddCharactersList and AddStages rebuild their
 * lists from JSON collections, subscribe to each button's events, and relay clicks outward through
 * ClickCharacterButtonEvent and ClickStageButtonEvent. m_selectStage tracks the chosen stage.
 * AddStages sets it to the first entry, clicks and SelectStage change it, and
 * OnCompleteStageAnimation reads it as each stage button finishes its rotation, to decide which
 * button stays disabled.
 */
using System;
using UnityEngine;

using Or.Serialization;

namespace Brirezo.Views.CharaStory
{
    public class Boxes : MonoBehaviour
    {
        public GameObject charaBox;
        public GameObject stageBox;
        public Transform charaContent;
        public Transform stageContent;
        public GameObject charaButtonPrefab;
        public GameObject charaNoButtonPrefab;
        public GameObject stageButtonPrefab;
        
        /// <summary>
        /// The current stage, matched to buttons by stage_id. It is null until AddStages or
        /// SelectStage sets it.
        /// </summary>
        private Stage m_selectStage;

        private Action<Character> m_click_character_button_event;
        public event Action<Character> ClickCharacterButtonEvent
        {
            add
            {
                m_click_character_button_event += value;
            }
            remove
            {
                m_click_character_button_event -= value;
            }
        }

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

        /// <summary>
        /// A null input leaves the list and the boxes untouched. Otherwise the old buttons are
        /// removed, one button is built per entry, and the character box is shown.
        /// </summary>
        public Coroutine AddCharactersList(JsonCollection charactersInfo)
        {
            if (charactersInfo == null)
            {
                return null;
            }

            if (charaContent.childCount != 0)
            {
                // Destroy takes effect only at the end of the frame, so childCount does not shrink
                // during this loop and every old child is reached.
                for (int i = 0; i < charaContent.childCount; i++)
                {
                    Destroy(charaContent.GetChild(i).gameObject);
                }
            }

            for (int i = 0; i < charactersInfo.Count; i++)
            {
                GameObject charaButton = null;
                // A nonzero has_book uses the normal prefab; 0 uses charaNoButtonPrefab.
                if ((int)charactersInfo[i]["has_book"] != 0)
                {
                    charaButton = Instantiate(charaButtonPrefab);
                }
                else
                {
                    charaButton = Instantiate(charaNoButtonPrefab);
                }
                charaButton.transform.SetParent(charaContent, false);
                charaButton.GetComponent<Character>().ClickCharaButtonEvent += new Action<Character>(OnClickCharaButton);

                var characterInfo = (JsonDictionary)charactersInfo[i];
                charaButton.GetComponent<Character>().SetCharacterInfo(characterInfo);
            }

            ShowCharaBox();
            return null;
        }

        /// <summary>
        /// Forwards the click unchanged; a handler must be attached to ClickCharacterButtonEvent
        /// before any button is clicked.
        /// </summary>
        private void OnClickCharaButton(Character chara)
        {
            m_click_character_button_event.Invoke(chara);
        }

        /// <summary>
        /// Records the stage and disables its button so it cannot be picked again. Other stage
        /// buttons are not re-enabled here.
        /// </summary>
        public Coroutine SelectStage(Stage stage)
        {
            m_selectStage = stage;
            stage.stageButton.interactable = false;

            return null;
        }

        /// <summary>
        /// Follows the same null and rebuild rules as AddCharactersList, but every stage uses one
        /// prefab and the stage box is shown afterwards.
        /// </summary>
        public Coroutine AddStages(JsonCollection stagesInfo)
        {
            if (stagesInfo == null)
            {
                return null;
            }

            if (stageContent.childCount != 0)
            {
                for (int i = 0; i < stageContent.childCount; i++)
                {
                    Destroy(stageContent.GetChild(i).gameObject);
                }
            }

            for (int i = 0; i < stagesInfo.Count; i++)
            {
                GameObject stageButton = Instantiate(stageButtonPrefab);
                stageButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
                stageButton.transform.SetParent(stageContent, false);
                stageButton.GetComponent<Stage>().CompleteAnimationEvent += new Action<Stage>(OnCompleteStageAnimation);
                stageButton.GetComponent<Stage>().ClickStageButtonEvent += new Action<Stage>(OnClickStageButton);

                var stageInfo = (JsonDictionary)stagesInfo[i];
                stageButton.GetComponent<Stage>().SetStage(stageInfo);

                // The first entry becomes the default selection. It is set after SetStage starts
                // that button's rotation, and the completion callback runs later, so it already
                // sees this value and leaves the first button disabled.
                if (i == 0)
                {
                    m_selectStage = stageButton.GetComponent<Stage>();
                }
            }

            StageBoxRotateAnimation();
            return null;
        }

        /// <summary>
        /// Re-enables each button whose stage_id differs from the clicked one. The clicked button's
        /// own state is left as it is before the click is forwarded.
        /// </summary>
        private void OnClickStageButton(Stage stage)
        {
            m_selectStage = stage;
            Stage[] stages = stageContent.GetComponentsInChildren<Stage>();
            foreach (var item in stages)
            {
                if (m_selectStage.stageInfo["stage_id"] != item.stageInfo["stage_id"])
                {
                    item.stageButton.interactable = true;
                }
            }
            m_click_stage_button_event.Invoke(stage);
        }

        public Coroutine ShowCharaBox()
        {
            charaBox.SetActive(true);
            stageBox.SetActive(false);
            return null;
        }

        public Coroutine ShowEpisodeBox()
        {
            charaBox.SetActive(false);
            stageBox.SetActive(true);
            return null;
        }

        /// <summary>
        /// Gives the same visibility as ShowEpisodeBox; each Stage runs its own rotation when it is
        /// built.
        /// </summary>
        private void StageBoxRotateAnimation()
        {
            stageBox.SetActive(true);
            charaBox.SetActive(false);
        }

        /// <summary>
        /// Each Stage raises this after its rotation, having just re-enabled its own button, so the
        /// selected stage is turned back off here.
        /// </summary>
        private void OnCompleteStageAnimation(Stage stage)
        {
            if (m_selectStage.stageInfo["stage_id"] == stage.stageInfo["stage_id"])
            {
                stage.stageButton.interactable = false;
            }
            else
            {
                stage.stageButton.interactable = true;
            }
        }
    }
}
