/*
 * Holds three text labels and the close, cancel and confirmation buttons, with no logic of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationLinkageView : Core.View
	{
		public Text text1;
		public Text text2;
		public Text text3;
		public Button closeButton;
		public Button cancelButton;
		public Button confirmationButton;
	}
}
