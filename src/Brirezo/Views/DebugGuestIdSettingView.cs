/*
 * Holds the guest ID popup's window, its ID and token input fields, and its OK and cancel buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views {
	public class DebugGuestIdSettingView : Brirezo.Core.View {
		public GameObject window;
		public InputField guestPlatformId;
		public InputField guestSecureToken;
		public Button okButton;
		public Button cancelButton;
	}
}
