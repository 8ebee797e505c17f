/*
 * Holds the reward popup's scene references: header, item icon, name and category indicator,
 * quantity, description and confirm button.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Views.Event2015Halloween;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015HalloweenRewardView : Brirezo.Core.View
	{
		public PopupHeader header;
		public UnityEngine.UI.Image itemIcon;
		public ItemNameIndicator itemNameIndicator;
		public NumericText itemQuantityText;
		public Text descriptionText;
		public Button confirmButton;
	}
}
