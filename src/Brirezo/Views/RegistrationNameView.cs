/*
 * References for the guest-name entry popup: the input field, header, confirm and cancel buttons,
 * and error label.
 */
using Brirezo.Components;
using Brirezo.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationNameView : Core.View
	{
		public InputField nameField;
		public PopupHeader header;
		public Button confirmButton;
		public Button cancelButton;
		public Text invalidName;
	}
}
