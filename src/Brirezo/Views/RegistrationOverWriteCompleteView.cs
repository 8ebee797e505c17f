/*
 * Holds the single confirmation button of the overwrite-complete popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationOverWriteCompleteView : Core.View
	{
		public Button confirmationButton;
	}
}
