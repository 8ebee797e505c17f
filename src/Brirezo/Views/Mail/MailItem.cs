/*
 * One mail row: title, expiry text, open button and the mail id passed to the detail popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Mail
{
	public class MailItem : MonoBehaviour
	{
		public Button confirmButton;
		public Text title;
		public Text period;
		public int mailId;
	}
}
