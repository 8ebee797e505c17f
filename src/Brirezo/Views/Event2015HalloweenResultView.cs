/*
 * Holds the scene references the result action fills: the item card, message and point texts,
 * buttons, and two background images each with a voice click area. messagesA and messagesB are
 * indexed by effect_type, one array per background pattern.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Views.Event2015Halloween;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015HalloweenResultView : Brirezo.Core.View
	{
		public PopupHeader header;
		public UnityEngine.UI.Image itemIcon;
		public ItemNameIndicator itemNameIndicator;
		public NumericText itemQuantityText;
		public Text messageText;
		public NumericText pointText;
		public Text descriptionText;
		public Button confirmButton;
		public UnityEngine.UI.Image backgroundImageA;
		public Button clickableAreaA;
		public UnityEngine.UI.Image backgroundImageB;
		public Button clickableAreaB;

		/// <summary>
		/// Multiline(2) shows each entry as a two-line text box in the Inspector.
		/// </summary>
		[SerializeField]
		[Multiline(2)]
		public string[] messagesA;

		[SerializeField]
		[Multiline(2)]
		public string[] messagesB;
	}
}
