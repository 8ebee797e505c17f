/*
 * Shows a skill's icon on the attached Image by looking up the sprite paired with the skill id and
 * hiding the lock overlay. In battle, an unset skill instead disables the parent Button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Services;
using UniRx;

namespace Brirezo.Components
{
	[RequireComponent(typeof(Image))]
	public class PlayerSkillIcon : MonoBehaviour
	{
		[SerializeField]
		private Image m_lockIcon;

		[SerializeField]
		private PlayerSkillIconPair[] m_playerSkills;

		private Image m_image;

		public Color color
		{
			set
			{
				image.color = value;
			}
		}

		[Serializable]
		public class PlayerSkillIconPair
		{
			public int		skillId;
			public Sprite	sprite;
		}

		private Image image
		{
			get
			{
				// Fetches the Image once and caches it.
				return this.m_image != null
					? this.m_image : this.m_image = GetComponent<Image>();
			}
		}

		public void Initialize(int skillId, bool isBattle = false)
		{
			// Id 43110 is displayed with the entry for 43111.
			if(skillId == 43110) { skillId = 43111; }

			// 戦闘中に未設定はボタンを押せないようにする
			if (skillId == 0 && isBattle) {
				Button button = gameObject.transform.parent.GetComponent<Button>();
				button.interactable = false;
				return;
			}
			
			// Only this path hides the lock icon.
			image.sprite = Array.Find(m_playerSkills, i => i.skillId == skillId).sprite;
			m_lockIcon.gameObject.SetActive(false);
		}
	}
}
