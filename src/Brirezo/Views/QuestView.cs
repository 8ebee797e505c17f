/*
 * A passive view that holds references to the quest screen's panels and buttons, and switches
 * which of them are active. The main quest path runs from sections to chapters to stages, and the
 * special path runs from chapters to stages. Each Show/Hide method sets every active state at once
 * and returns null rather than a running Coroutine, so a caller that yields the result resumes on
 * the next frame with the work already done. MainChildSetActive and SpecialChildSetActive lock or
 * unlock the chapter and stage buttons found under the MainQuest and SpecialQuest content
 * transforms.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Views.Quest;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using DG.Tweening;

namespace Brirezo.Views
{
    public class QuestView : Brirezo.Core.View
    {
        public ResourceIndicator resourceIndicators;
        public Button mainTabButton;
        public Button specialTabButton;
        public QuestTitle stageName;
        public MainQuest main;
        public SpecialQuest special;
        public GameObject mainSections, mainChapters;
        public GameObject specialChapters;
        public GameObject mainStages, specialStages;
        public GameObject mainStagesContent, specialStagesContent;
        public Button characterStoryButton;
        public GameObject charaStoryNewIcon;
        public Button labyrinthButton;
        public Background background;
        public Detail questDetails;
        public GameObject reward;
        public Button questRecieveButton;
        public GameObject questDocuments;
        public PopupHeader header;
        public GameObject labyrinth;

        public GameObject lightImg;
        public Button blackLightImg;

        public Button[] rareItemButtons;
        public GameObject itemDetails;

        public GameObject largeBoss;
        public Button largeBossButton;
        public GameObject largeBossButtonInActive;

        /// <summary>
        /// Shows the section list and hides the chapter, stage, quest-detail and item-detail
        /// panels. The character story button appears only when hasCharacters is true, and the
        /// labyrinth entry appears only when labyrinthInfo is not null.
        /// </summary>
        public Coroutine ShowMainSection(bool hasCharacters, JsonDictionary labyrinthInfo)
        {
            mainChapters.SetActive(false);
            mainStages.SetActive(false);
            mainSections.SetActive(true);
            questDetails.gameObject.SetActive(false);
            itemDetails.SetActive(false);
            characterStoryButton.gameObject.SetActive(false);
            
            if (hasCharacters)
                characterStoryButton.gameObject.SetActive(true);
            else
                characterStoryButton.gameObject.SetActive(false);

            if (labyrinthInfo != null)
                labyrinth.SetActive(true);
            else
                labyrinth.SetActive(false);

            return null;
        }

        /// <summary>
        /// Same switching as ShowMainSection but for the chapter list. It also hides the quest
        /// documents, which ShowMainSection leaves as they are.
        /// </summary>
        public Coroutine ShowMainChapters(bool hasCharacters, JsonDictionary labyrinthInfo)
        {
            mainChapters.SetActive(true);
            mainSections.SetActive(false);
            mainStages.SetActive(false);
            questDetails.gameObject.SetActive(false);
            questDocuments.SetActive(false);
            itemDetails.SetActive(false);

            if (hasCharacters)
                characterStoryButton.gameObject.SetActive(true);
            else
                characterStoryButton.gameObject.SetActive(false);
            
            if (labyrinthInfo != null)
                labyrinth.SetActive(true);
            else
                labyrinth.SetActive(false);
            
            return null;
        }

        /// <summary>
        /// Entering the stage list shows the quest details and hides the character story button and
        /// the labyrinth whatever they were before, so this method needs no arguments.
        /// </summary>
        public Coroutine ShowMainStages()
        {
            mainStages.SetActive(true);
            mainChapters.SetActive(false);
            mainSections.SetActive(false);
            questDetails.gameObject.SetActive(true);
            itemDetails.SetActive(false);
            characterStoryButton.gameObject.SetActive(false);
            labyrinth.SetActive(false);

            return null;
        }

        /// <summary>
        /// Touches only the special panels and the shared buttons. The main quest panels and the
        /// quest documents keep their current state.
        /// </summary>
        public Coroutine ShowSpecialChapter(bool hasCharacters, JsonDictionary labyrinthInfo)
        {
            specialChapters.SetActive(true);
            specialStages.SetActive(false);

            questDetails.gameObject.SetActive(false);       
            itemDetails.SetActive(false);

            if (hasCharacters)
                characterStoryButton.gameObject.SetActive(true);
            else
                characterStoryButton.gameObject.SetActive(false);

            if (labyrinthInfo != null)
                labyrinth.SetActive(true);
            else
                labyrinth.SetActive(false);

            return null;
        }

        /// <summary>
        /// Mirror of ShowMainStages for special quests: it shows the quest details and closes the
        /// documents, character story button and labyrinth.
        /// </summary>
        public Coroutine ShowSpecialStages()
        {
            specialChapters.SetActive(false);
            specialStages.SetActive(true);

            questDetails.gameObject.SetActive(true);
            questDocuments.SetActive(false);
            itemDetails.SetActive(false);

            characterStoryButton.gameObject.SetActive(false);
            labyrinth.SetActive(false);

            return null;
        }

        /// <summary>
        /// Toggles the documents panel. activeInHierarchy is false when a parent is inactive even
        /// if the panel itself is active, so in that case this call sets it active instead of
        /// hiding it.
        /// </summary>
        public void ShowQuestDetail()
        {
            if (questDocuments.activeInHierarchy) //ドキュメント非表示
                questDocuments.SetActive(false);
            else
                questDocuments.SetActive(true);
        }
        
        /// <summary>
        /// Changes nothing and returns null at once, like HideLabyrinth and the character story
        /// methods below.
        /// </summary>
        public Coroutine ShowLabyrinth()
        {
            return null;
        }

        public Coroutine HideLabyrinth()
        {
            return null;
        }

        /// <summary>
        /// Shows the quest details together with both light images; HideLabyrinthStage turns off
        /// the same set.
        /// </summary>
        public Coroutine ShowLabyrinthStage()
        {
            questDetails.gameObject.SetActive(true);
            itemDetails.SetActive(false);
            lightImg.SetActive(true);
            blackLightImg.gameObject.SetActive(true);

            return null;
        }

        public Coroutine HideLabyrinthStage()
        {
            questDetails.gameObject.SetActive(false);
            itemDetails.SetActive(false);
            lightImg.SetActive(false);
            blackLightImg.gameObject.SetActive(false);

            return null;
        }

        public Coroutine HideCharacterStory()
        {
            return null;
        }

        public Coroutine ShowCharacterStoryIcon()
        {
            return null;
        }

        public Coroutine HideCharacterStoryIcon()
        {
            return null;
        }

        /// <summary>
        /// When enabling, stage buttons simply take isActive, but each chapter button takes the
        /// value from its own getInteractableStatus, so a chapter that reports itself unavailable
        /// stays locked. Disabling locks every chapter. The loops read the content transforms held
        /// by main, not this view's own mainStagesContent field.
        /// </summary>
        public void MainChildSetActive(bool isActive)
        { 
            // 各ステージ
            foreach (Transform child in main.mainStagesContent)
            {
                // Children without a MainStage component, such as spacers, are skipped.
                if (child.GetComponent<MainStage>())
                    child.GetComponent<MainStage>().button.interactable = isActive;
            }

            // 各チャプター
            foreach (Transform child in main.mainChaptersContent)
            {
                if (child.GetComponent<MainChapter>())
                {
                    if (isActive)
                        child.GetComponent<MainChapter>().button.interactable = child.GetComponent<MainChapter>().getInteractableStatus();
                    else
                        child.GetComponent<MainChapter>().button.interactable = false;
                }
            }
        }

        /// <summary>
        /// Unlike the main version, special chapters get isActive directly, with no per-chapter
        /// status check.
        /// </summary>
        public void SpecialChildSetActive(bool isActive)
        {
            // 各ステージ
            foreach (Transform child in special.specialStagesContent)
            {
                if (child.GetComponent<SpecialStage>())
                    child.GetComponent<SpecialStage>().specialStageButton.interactable = isActive;
            }

            // 各チャプター
            foreach (Transform child in special.specialChaptersContent)
            {
                if (child.GetComponent<SpecialChapter>())
                {
                    child.GetComponent<SpecialChapter>().button.interactable = isActive;
                }
            }
        }
    }
}
