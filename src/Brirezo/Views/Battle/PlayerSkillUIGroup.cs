/*
 * Slides a horizontal strip of player skill icons in and out, and turns icon taps into a
 * select-then-confirm choice that it reports through events. Start records the strip's open x,
 * works out a closed x from its anchored offset, and moves the strip there at once. Opening and
 * closing each run a 0.5 second iTween value tween. The tween calls OnUpdatePlayerSkillList by
 * name each frame, then the opened or closed handler, which sets m_isOpend and whether the main
 * button is interactable. Initialize binds the i-th skill to the i-th child icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Components.Battle;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Views.Battle
{
	[RequireComponent (typeof(CanvasGroupFader))]
	public class PlayerSkillUIGroup : MonoBehaviour
	{
		/** プレイヤースキルのUIをフェードさせるためのコンポーネント */
		CanvasGroupFader m_fader;
		public CanvasGroupFader fader {
			// Looks the fader up on first access and caches it; RequireComponent on the class
			// keeps a CanvasGroupFader on the same object.
			get { return m_fader != null ? m_fader : m_fader = GetComponent<CanvasGroupFader>(); }
		}
		/** UIが広がっている時に、閉じるためのエリア */
		public ClickableArea clickableArea;
		/** プレイヤースキルを押すボタン */
		public Button playerSkillButton;
		/** 羅列されるプレイヤースキルのUI */
		public RectTransform skillListUI;
		/** 選択中のアイコンにハイライトをする */
		public GameObject lightUI;
		/** 選択中のアイコンの説明ポップアップ */
		public GameObject infoPopup;
		/** 説明する際のプレイヤースキル名 */
		public Text infoSkillNameUI;
		/** 説明する際のコスト */
		public Text infoCostUI;
		/** 説明する際のテキスト */
		public Text infoTextUI;
		/** プレイヤースキルを押せるかどうか */
		public bool intaractable {
			get { return playerSkillButton.interactable; }
			set { playerSkillButton.interactable = value; }
		}
		/** プレイヤースキルのUIの最終値（後で使用するために） */
		float m_listFromX;
		float m_listToX;
		/** 選択中のアイコン */
		PlayerSkillIconButton m_selectedIcon;
		/** プレイヤースキルのリストが開かれているかどうか */
		bool m_isOpend;

		/** イベント系 */
		public event Action ClickPlayerSkillButtonEvent;
		public event Action OpendPlayerSkillListEvent;
		public event Action<PlayerSkill> DecidePlayerSkillEvent;
		public event Action CancelPlayerSkillEvent;

		/* MonoBehaviourイベント系 */
		//==================================================

		private void Start() {
			// Tapping outside the open list only clears the current selection; it does not close
			// the list.
			clickableArea.OnClickAsObservable().Subscribe((_) => { OnClickClickableArea(); });
			playerSkillButton.OnClickAsObservable().Subscribe((_) => { OnClickPlayerSkillButton(); });

			// The main button starts disabled; a caller or a finished tween has to enable it.
			intaractable = false;
			lightUI.SetActive(false);
			infoPopup.SetActive(false);

			// The strip's position as laid out is taken as the open position.
			m_listFromX = skillListUI.position.x;
			// Closed x is the open x minus the anchored x; for example, x 500 with anchored x 300
			// gives a closed x of 200.
			m_listToX = -skillListUI.anchoredPosition.x + skillListUI.position.x;
			// Only x changes, so the strip starts hidden at its closed x.
			Vector3 pos = skillListUI.position;
			pos.x = m_listToX;
			skillListUI.position = pos;
		}

		/** 初期化 */
		public void Initialize(JsonCollection playerSkills) {
			PlayerSkill[] skills = ModelHelper.GetArray<PlayerSkill>(playerSkills);
			PlayerSkillIconButton[] icons = GetComponentsInChildren<PlayerSkillIconButton>();
			// Skills are matched to icons by child order; icons past the skill count are neither
			// initialized nor subscribed.
			for(int i = 0; i < skills.Length; i++) {
				PlayerSkillIconButton icon = icons[i];
				icon.Initialize(skills[i]);
				// Each click is mapped to its own icon, so one handler can tell which icon was
				// tapped.
				icon.buttonUI.OnClickAsObservable()
					.Select((_) => { return icon; })
					.Subscribe((PlayerSkillIconButton a) => { OnClickPlayerSkillIcon(a); });
			}
		}
		
		/* 公開系 */
		//==================================================

		/** プレイヤースキルのリストを開く */
		public void OpenPlayerSkillList() {
			clickableArea.Show();
			// Tweens from closed x to open x; iTween finds the update and complete methods by name
			// on this GameObject.
			iTween.ValueTo(gameObject, iTween.Hash("to", m_listFromX, "from", m_listToX,
			                                       "time", 0.5f, "easetype", iTween.EaseType.easeOutQuint,
			                                       "onupdate", "OnUpdatePlayerSkillList", "oncomplete", "OnOpenedPlayerSkillList"));
		}

		/** プレイヤースキルのリストを閉じる */
		public void ClosePlayerSkillList(bool used) {
			// The selection is cleared before the slide, so no highlight or popup stays on a
			// hidden icon.
			ResetSelectIcon();
			clickableArea.Hide();
			// used goes through oncompleteparams, so the closed handler can decide whether to
			// re-enable the button.
			iTween.ValueTo(gameObject, iTween.Hash("to", m_listToX, "from", m_listFromX,
			                                       "time", 0.5f, "easetype", iTween.EaseType.easeOutQuint,
			                                       "onupdate", "OnUpdatePlayerSkillList", "oncomplete", "OnClosedPlayerSkillList",
			                                       "oncompleteparams", used));
		}
		
		/* iTweenアタッチ用 */
		//==================================================

		/** プレイヤーのスキルリストを動かす */
		void OnUpdatePlayerSkillList(double value) {
			Vector3 pos = skillListUI.transform.position;
			// Only x follows the tween; y and z keep their current values, and the double goes
			// through its string form to a float.
			skillListUI.transform.position = new Vector3(float.Parse(value.ToString()), pos.y, pos.z);
		}
		/** プレイヤースキルのリストが開かれる */
		void OnOpenedPlayerSkillList() {
			// m_isOpend becomes true only when the slide ends, so a press during the opening tween
			// takes the not-open branch.
			m_isOpend = true;
			intaractable = true;
			OpendPlayerSkillListEvent();
		}
		/** プレイヤースキルのリストが閉じられる */
		void OnClosedPlayerSkillList(bool used) {
			m_isOpend = false;
			// Example: used true leaves the button disabled after a skill was chosen, while a
			// cancel (used false) enables it again.
			intaractable = !used;
		}

		/* 内部系 */
		//==================================================
		/** プレイヤースキルUIボタンが押されたとき */
		void OnClickPlayerSkillButton() {
			// Disabled at once, so repeated presses are blocked until a tween finishes.
			intaractable = false;
			if(m_isOpend) {
				ClosePlayerSkillList(false);
				CancelPlayerSkillEvent();
			} else {
				// While closed, the press is only reported; this method does not open the list
				// itself.
				ClickPlayerSkillButtonEvent();
			}
		}

		/** プレイヤースキルのアイコンがクリックされたとき */
		void OnClickPlayerSkillIcon(PlayerSkillIconButton icon) {
			// The first tap on an icon selects it and shows its details, and a second tap on the
			// same icon confirms it. Example: tapping A, then B, then B again raises
			// DecidePlayerSkillEvent with B's model.
			if(m_selectedIcon == icon) {
				DecidePlayerSkillEvent(icon.model);
			} else {
				m_selectedIcon = icon;
				lightUI.SetActive(true);
				lightUI.transform.localPosition = icon.transform.localPosition;
				infoPopup.SetActive(true);
				infoSkillNameUI.text = icon.model.playerSkillName;
				infoCostUI.text = icon.model.cost.ToString();
				infoTextUI.text = icon.model.description;
			}
		}

		/** ClickableAreaがクリックされたとき */
		void OnClickClickableArea() {
			ResetSelectIcon();
		}

		/** 選択しているプレイヤースキルをリセット */
		void ResetSelectIcon() {
			lightUI.SetActive(false);
			infoPopup.SetActive(false);
			// With no icon selected, the next tap selects again instead of confirming.
			m_selectedIcon = null;
		}
	}
}
