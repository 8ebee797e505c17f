/*
 * Holds the gift animation's LWF player, the message panel and its text, and the close button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Or.UI;

namespace Brirezo.Views
{
	public class CollectionGift15021402View : Brirezo.Core.View
	{
		public LWFPlayer lwfPlayer;
		public GameObject message;
		public Text messageText;
		public Button closeButton;
	}
}
