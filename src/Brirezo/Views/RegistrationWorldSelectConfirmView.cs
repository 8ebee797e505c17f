/*
 * References for the world confirmation popup: the banner selector and the decision and cancel
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationWorldSelectConfirmView : Core.View
	{
		public Brirezo.Components.UI.ImageSelector banner;
		public Button decisionButton;
		public Button cancelButton;
	}
}
