/*
 * References for the guest-name confirmation popup: the name label, the header, and the request
 * and cancel buttons.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationNameConfirmationView : Core.View
	{
		public Text userName;
		public PopupHeader header;
		public Button requestButton;
		public Button cancelButton;
	}
}
