/*
 * Holds the reward popup's references: header, mission name, four resource counters, one item icon
 * and name, the confirm button, and the shinestone sprite for magic rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class RewardPopupView : Brirezo.Core.View
	{
		public Sprite shinestoneIcon;
		public PopupHeader header;
		public Text missionName;
		public NumericText rewardFood;
		public NumericText rewardWood;
		public NumericText rewardStone;
		public NumericText rewardIron;
		public UnityEngine.UI.Image rewardItemIcon;
		public Text rewardItemName;
		public Button confirmButton;
	}
}
