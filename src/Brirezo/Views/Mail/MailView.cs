/*
 * Mailbox screen references: row prefab, row container, empty-state message, scroll area and close
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;

namespace Brirezo.Views.Mail
{
	public class MailView : Brirezo.Core.View
	{
		public GameObject MailItem;
		public GameObject items;
		public GameObject emptyMessage;
		public ScrollRect scrollRect;
		public Button closeButton;
	}
}
