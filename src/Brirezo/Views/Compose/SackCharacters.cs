/*
 * Row of material slots. Initialize empties every slot. SetSackChara fills slot i from
 * selectCards[i], which must have at least one entry per slot; a null entry empties that slot.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Models;

namespace Brirezo.Views.Compose {
	public class SackCharacters : MonoBehaviour {

		[System.Serializable]
		public class SackCharaGroup {
			public GameObject button;
			public CardBoxIcon cardBoxIcon;
			public Card card;
		}
		public SackCharaGroup[] sackChara;
		public void Initialize() {
			for (var i = 0; i < this.sackChara.Length; i++) {
				// Emptying a slot disables its button, hides the icon and drops the card
				// reference.
				this.sackChara[i].button.GetComponent<UnityEngine.UI.Button>().interactable = false;
				this.sackChara[i].cardBoxIcon.gameObject.SetActive(false);
				this.sackChara[i].card = null;
			}
		}
		public void SetSackChara(Card[] selectCards) {
			for (var i = 0; i < this.sackChara.Length; i++) {
				if (selectCards[i] != null) {
					this.sackChara[i].button.GetComponent<UnityEngine.UI.Button>().interactable = true;
					this.sackChara[i].cardBoxIcon.gameObject.SetActive(true);
					this.sackChara[i].cardBoxIcon.Initialize(selectCards[i], false);
					this.sackChara[i].card = selectCards[i];
				}
				else {
					this.sackChara[i].button.GetComponent<UnityEngine.UI.Button>().interactable = false;
					this.sackChara[i].card = null;
					this.sackChara[i].cardBoxIcon.gameObject.SetActive(false);
				}
			}
		}
	}
}
