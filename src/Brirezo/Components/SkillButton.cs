/*
 * Displays one skill from a server dictionary with its icon, name, cost and unlock level, and
 * marks it as locked or already placed in a slot. It reports clicks and long presses through three
 * events. Pointer down starts a coroutine that fires LongPressingEvent once after m_timer seconds
 * of holding. Pointer up ends the press and fires LongPressedEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;
using UniLinq;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Components.UI;

namespace Brirezo.Components
{

    /**
    * スキル用のボタン
    */
    public class SkillButton : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
    {

        public UnityEngine.UI.Button button;

        public PlayerSkillIcon icon;

        public Text detail;

        public Text power;

        public Text lockText;

        public GameObject selectImg;

        public ImageSelector backImg;

        public GameObject lockIcon;

        public GameObject setText;

        public GameObject DarkPanel;

        /// <summary>
        /// Holds the dictionary last passed to SetSkillButton and is null before the first call.
        /// </summary>
        public JsonDictionary skillInfo { get; private set; }

        /// <summary>
        /// Makes LongPressingEvent fire at most once per press; it is reset on pointer up.
        /// </summary>
        private bool m_opened;

        [SerializeField]
        private float m_timer = 0.2f;

        private bool m_pressed;

        public bool isSelected;

        public bool isLearned;

        public bool isSlot;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked without a null check.
        /// </summary>
        public event System.Action<SkillButton> ClickSkillEvent = delegate { };
        public event System.Action<SkillButton> LongPressingEvent = delegate { };
        public event System.Action LongPressedEvent = delegate { };

        public void setSelect(bool _isSelect)
        {
            this.selectImg.SetActive(_isSelect);

            this.isSelected = _isSelect;
        }

        public void SetSkillButton(JsonDictionary skillInfo)
        {
            this.skillInfo = skillInfo;
            this.icon.Initialize((int)this.skillInfo["player_skill_id"]);
            this.backImg.selectedKey = this.skillInfo["skill_type"].ToString();
            this.detail.text = (string)this.skillInfo["player_skill_name"];
            this.power.text = (string)this.skillInfo["cost"];
            this.lockText.text = "Lv" + (string)this.skillInfo["need_level"] + "で開放";

			// The visuals are first reset to unlocked and unslotted; the checks below only switch
			// the lock and slot markers on.
			this.DarkPanel.SetActive (false);

            this.isLearned = true;
            this.isSlot = false;

            // A learned value of 0 means the skill is not learned, so the lock label, lock icon
            // and dark overlay are shown. This check and the slot check can each darken the
            // button.
            if ((int)this.skillInfo["learned"] == 0)
            {
                this.lockText.gameObject.SetActive(true);
                this.lockIcon.SetActive(true);
				this.DarkPanel.SetActive(true);

                this.isLearned = false;
            }

            // The mere presence of a slot key marks the skill as slotted, whatever its value.
            if (this.skillInfo.ContainsKey("slot"))
            {
                this.setText.SetActive(true);
				this.DarkPanel.SetActive(true);

                this.isSlot = true;
            }

            // Clicks are routed through OnClickButton, which raises ClickSkillEvent with this
            // button.
            this.button.OnClickAsObservable().Subscribe(_ => { OnClickButton(); });
        }

        private void OnClickButton()
        {
            this.ClickSkillEvent(this);
        }

        public void OnPointerDown(PointerEventData _eventData)
        {
            //非アクティブ状態だったら反応しない
            if (!this.button.interactable) return;

            m_pressed = true;
            StartCoroutine(OnPressing());
        }

        IEnumerator OnPressing()
        {
            // Time.time is sampled once, so the hold time is measured from the press. The loop
            // yields every frame until pointer up clears m_pressed.
            var startTime = Time.time;

            while (m_pressed)
            {
                if (Time.time - startTime >= m_timer && !m_opened)
                {
                    m_opened = true;
                    LongPressingEvent(this);
                }
                yield return null;
            }
        }

        public void OnPointerUp(PointerEventData _eventData)
        {
            //非アクティブ状態だったら反応しない
            if (!this.button.interactable) return;

            // Clearing m_pressed ends the OnPressing loop on its next frame, and clearing m_opened
            // lets the next press fire LongPressingEvent again. LongPressedEvent fires on every
            // release, whether or not the hold reached m_timer.
            m_pressed = false;
            m_opened = false;
            LongPressedEvent();
        }
    }

}
