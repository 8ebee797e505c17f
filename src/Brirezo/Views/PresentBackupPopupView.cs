/*
 * Holds the popup's buttons, label, checkbox sprites and one multiline message per platform,
 * exposed to the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class PresentBackupPopupView : Brirezo.Core.View
	{
		public Sprite[] checkIcons;

		public Button ConfirmButton;
		public Button checkBoxButton;
		public Text text;

		[Multiline]
		public string iOSText;

		[Multiline]
		public string torvatraText;

		[Multiline]
		public string googleText;
	
	}
}
