/*
 * Drives the player skill menu in a large boss battle. Initialize builds one icon button per
 * skill, once. The skill button toggles a side list that slides between two x positions captured
 * in Start, and the button stays disabled until the slide's completion callback re-enables it.
 * Tapping an icon selects it and shows its cost and description, tapping it again fires
 * DecidePlayerSkillEvent, and tapping the clickable area clears the selection.
 */
using System;
using System.Collections.Generic;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Components.Battle;
using Or.Serialization;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Brirezo.Views.Battle
{
    [RequireComponent(typeof(CanvasGroupFader))]
    public class LargeBossBattleMenu : MonoBehaviour
    {
        private CanvasGroupFader m_fader;
        public ClickableArea clickableArea;
        public Button playerSkillButton;
        public RectTransform skillListUI;
        private float m_listFromX;
        private float m_listToX;
        public GameObject lightUI;
        public GameObject infoPopup;
        public Text infoCostUI;
        public Text infoTextUI;
        private PlayerSkillIconButton m_selectedIcon;
        private bool m_isOpend;
        private List<PlayerSkillIconButton> m_iconButtons;

        public GameObject skillButtonObj;
        public Transform skillButtonRoot;

        public event Action ClickPlayerSkillButtonEvent;
        /// <summary>
        /// Only this event has an empty default handler; the other three are invoked without a null
        /// check and need a subscriber before the button or an icon is used.
        /// </summary>
        public event Action OpendPlayerSkillListEvent = () => { };
        public event Action<PlayerSkill> DecidePlayerSkillEvent;
        public event Action CancelPlayerSkillEvent;

        public CanvasGroupFader fader
        {
            get { return m_fader != null ? m_fader : m_fader = GetComponent<CanvasGroupFader>(); }
        }

        public bool intaractable
        {
            get { return playerSkillButton.interactable; }
            set { playerSkillButton.interactable = value; }
        }

        private void Start()
        {
            clickableArea.OnClickAsObservable()
                .Subscribe(_ => OnClickClickableArea());
            playerSkillButton.OnClickAsObservable()
                .Subscribe(_ => OnClickPlayerSkillButton());
            intaractable = false;

            lightUI.SetActive(false);
            infoPopup.SetActive(false);

            // The list starts at its open x; the closed x subtracts the anchored x, e.g. position
            // 500 with anchoredPosition 200 gives 300, and the list is moved there at once.
            m_listFromX = skillListUI.position.x;
            m_listToX = -skillListUI.anchoredPosition.x + skillListUI.position.x;
            var position = skillListUI.position;
            position.x = m_listToX;
            skillListUI.position = position;
        }

        public void Initialize(JsonCollection playerSkills)
        {
            // Later calls are ignored once buttons exist, even with a different skill list.
            if (m_iconButtons == null)
            {
                var skills = ModelHelper.GetArray<PlayerSkill>(playerSkills);
                m_iconButtons = new List<PlayerSkillIconButton>();
                for (var i = 0; i < skills.Length; i++)
                {
                    var obj = Instantiate(skillButtonObj);
                    obj.transform.SetParent(skillButtonRoot);
                    var icon = obj.GetComponent<PlayerSkillIconButton>();
                    m_iconButtons.Add(icon);
                    // target is a fresh local per iteration, so each click stream emits its own
                    // button.
                    var target = m_iconButtons[i];
                    target.Initialize(skills[i]);
                    target.buttonUI.OnClickAsObservable()
                        .Select(_ => target)
                        .Subscribe(a => OnClickPlayerSkillIcon(a));
                }
            }
        }

        public void Refresh(bool isBoss)
        {
            if (m_iconButtons != null)
            {
                m_iconButtons.ForEach(i => i.Refresh(isBoss));
            }
        }

        public void DisableAllSkill()
        {
            if (m_iconButtons != null)
            {
                m_iconButtons.ForEach(i => i.Disable());
            }
        }

        public void OpenPlayerSkillList()
        {
            clickableArea.Show();
            // iTween calls the onupdate and oncomplete methods by name on this GameObject, so
            // renaming them breaks the slide.
            iTween.ValueTo(gameObject, iTween.Hash(
                "to", m_listFromX,
                "from", m_listToX,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuint,
                "onupdate", "OnUpdatePlayerSkillList",
                "oncomplete", "OnOpenedPlayerSkillList"
            ));
        }

        public void ClosePlayerSkillList()
        {
            // Selection is cleared before closing, so a reopened list starts with nothing
            // selected.
            ResetSelectIcon();
            clickableArea.Hide();
            iTween.ValueTo(gameObject, iTween.Hash(
                "to", m_listToX,
                "from", m_listFromX,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuint,
                "onupdate", "OnUpdatePlayerSkillList",
                "oncomplete", "OnClosedPlayerSkillList"
            ));
        }

        private void OnUpdatePlayerSkillList(double value)
        {
            Vector3 pos = skillListUI.transform.position;
            // The tweened value is passed through a string into a float for the x coordinate; y
            // and z are kept.
            skillListUI.transform.position = new Vector3(float.Parse(value.ToString()), pos.y, pos.z);
        }

        private void OnOpenedPlayerSkillList()
        {
            m_isOpend = true;
            intaractable = true;
            OpendPlayerSkillListEvent();
        }

        private void OnClosedPlayerSkillList()
        {
            m_isOpend = false;
            intaractable = true;
        }

        private void OnClickPlayerSkillButton()
        {
            // Re-enabled only by OnOpenedPlayerSkillList or OnClosedPlayerSkillList, which blocks
            // repeated taps during a slide.
            intaractable = false;
            if (m_isOpend)
            {
                ClosePlayerSkillList();
                CancelPlayerSkillEvent();
            }
            else
            {
                ClickPlayerSkillButtonEvent();
            }
        }

        private void OnClickPlayerSkillIcon(PlayerSkillIconButton icon)
        {
            // A second tap on the already selected icon decides the skill; the first tap only
            // highlights it and fills the popup.
            if (m_selectedIcon == icon)
            {
                DecidePlayerSkillEvent(icon.model);
                return;
            }
            m_selectedIcon = icon;
            lightUI.SetActive(true);
            lightUI.transform.localPosition = icon.transform.localPosition;
            infoPopup.SetActive(true);
            infoCostUI.text = icon.model.cost.ToString();
            infoTextUI.text = icon.model.description;
        }

        private void OnClickClickableArea()
        {
            ResetSelectIcon();
        }

        private void ResetSelectIcon()
        {
            lightUI.SetActive(false);
            infoPopup.SetActive(false);
            // With the selection cleared, the next tap on any icon selects again instead of
            // deciding.
            m_selectedIcon = null;
        }
    }
}
