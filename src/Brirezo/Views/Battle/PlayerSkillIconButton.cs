/*
 * Binds one player skill to a button and its icon. Refresh enables the button unless the skill is
 * boss-only and the battle is not a boss battle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Models;
using Or;
using Brirezo.Components;

namespace Brirezo.Views.Battle
{
	public class PlayerSkillIconButton : MonoBehaviour
	{
		public Models.PlayerSkill model { get; private set; }
		public Button buttonUI;
		public PlayerSkillIcon iconUI;

		public void Initialize(Models.PlayerSkill playerSkill)
		{
			model = playerSkill;
			iconUI.Initialize(playerSkill.playerSkillId, true);
		}
		public void Refresh(bool isBoss)
		{
			// Before Initialize sets the model, Refresh leaves the button's interactable state
			// unchanged.
			if (model != null)
			{
				buttonUI.interactable = (model.bossOnly) ? isBoss : true;
			}		
		}
		public void Disable()
		{
			buttonUI.interactable = false;
		}
	}
}
