/*
 * Holds one material card and draws its icon; it changes neither the icon's visibility nor the
 * button.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Models;

namespace Brirezo.Views.Compose {
	public class SackChara : MonoBehaviour {
		public GameObject button;
		public CardBoxIcon cardBoxIcon;
		public Card card { get; private set; }

		public void SetSackChara(Card card) {
			this.card = card;
			this.cardBoxIcon.Initialize(this.card, false);
		}
	}
}
