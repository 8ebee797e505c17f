/*
 * Slot for the card chosen as the compose target: SetComposeChara stores the card, enables the
 * button and shows its icon, and RemoveComposeChara clears the card, disables the button and hides
 * the icon.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Models;

namespace Brirezo.Views.Compose {
	public class ComposeChara : MonoBehaviour {
		public UnityEngine.UI.Button button;
		public CardBoxIcon cardBoxIcon;
		public Card card { get; private set; }

		public void SetComposeChara(Card card) {
			this.card = card;
			this.button.interactable = true;
			this.cardBoxIcon.gameObject.SetActive(true);
			this.cardBoxIcon.Initialize(this.card, false);
		}

		public void RemoveComposeChara() {
			this.card = null;
			this.button.interactable = false;
			this.cardBoxIcon.gameObject.SetActive(false);
		}
	}
}
