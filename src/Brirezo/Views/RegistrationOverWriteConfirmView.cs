/*
 * Holds the cancel and confirmation buttons of the overwrite-confirm popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationOverWriteConfirmView : Core.View
	{
		public Button cancelButton;
		public Button confirmationButton;
	}
}
