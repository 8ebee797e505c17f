/*
 * Holds the gift popup's close button, character and sign images and message text.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
	public class CollectionGift15021401View : Brirezo.Core.View
	{
		public Button closeButton;
		public Image chara;
		public Image sign;
		public Text message;
	}
}
