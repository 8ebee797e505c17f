/*
 * Library menu that plays the my-page music on load and, on view add, wires the home, collection
 * and quest book buttons to move to their actions. A shared flag, set for half a second after an
 * accepted click, makes any button ignore clicks so that one tap triggers only one move.
 */
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Or.Serialization;

namespace Brirezo.Views
{
    public class LibraryAction : Brirezo.Core.Action<LibraryView>
    {
        /// <summary>
        /// True for 0.5 seconds after an accepted click; while it is set, every button handler
        /// returns early.
        /// </summary>
        private bool m_isButtonClick = false;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            SoundService sound = Or.DI.Container.Get<SoundService>();
            sound.Bgm.PlayMypageBGM();

            yield break;
        }

        void OnViewAdd()
        {
            SetListener();
        }

        private void SetListener()
        {
            view.header.homeButton.onClick.AddListener(() =>
            {
                OnClickHomeButton();
            });

            view.CollectionButton.onClick.AddListener(() =>
            {
                OnClickCollection();
            });

            view.QuestBookButton.onClick.AddListener(() =>
            {
                OnClickQuestBook();
            });

        }

        #region ButtonEvent

        private void OnClickHomeButton()
        {
            if (m_isButtonClick)
            {
                return;
            }
            setIsButtonClick();
            dispatcher.MoveAction<MypageAction>();
        }

        private void OnClickCollection()
        {
            if (m_isButtonClick)
            {
                return;
            }
            setIsButtonClick();
            dispatcher.MoveAction<CollectionListAction>();
        }

        private void OnClickQuestBook()
        {
            if (m_isButtonClick)
            {
                return;
            }
            setIsButtonClick();

            // Opens the quest book with null arguments.
            QuestBookAction.Args args = new QuestBookAction.Args(null);
            dispatcher.MoveAction<QuestBookAction>(args);
        }

        /// <summary>
        /// Runs only when the flag is clear, so a new timer starts only after the previous one has
        /// finished.
        /// </summary>
        private void setIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        /// <summary>
        /// Sets the flag, waits 0.5 seconds of scaled time, then clears it.
        /// </summary>
        IEnumerator ButtonClickTimer()
        {
            m_isButtonClick = true;
            yield return new WaitForSeconds(0.5f);
            m_isButtonClick = false;
        }

        #endregion
    }
}
