/*
 * Mail detail popup widgets: the body text and two buttons, both of which close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;

namespace Brirezo.Views.Mail
{
	public class MailDetailView : Brirezo.Core.View
	{
		public Button closeButton;
		public Button confirmButton;
		public Text content;
	}
}
