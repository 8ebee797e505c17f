/*
 * Drives one character slot through a few display states (empty, filled, locked, plus a check/NG
 * toggle) and fills its icon, status panel and transmigration badge from a card.
 * SetAssignCharacter loads the data, while the state methods only switch child objects and
 * buttons, so callers pair them, for example SetAssignCharacter then OnAssignCharacter.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class AssignCharacter : MonoBehaviour {

		//チェックボタン
		public GameObject ok;

		//NGボタン
		public GameObject ng;

		//装備キャラ
		public GameObject character;

		//装備キャラ解除ボタン
		public Button removeButton;

		//開放ボタン
		public Button lockButton;

		//キャラアイコン
		public Image charaIcon;

		//キャラstatus
		public Components.UnitBasicStatus status;

		public TransmigrateIcon Badge;

		/// <summary>
		/// True only after EmptyAssignCharacter; the locked and filled states both set it false.
		/// </summary>
		public bool empty = true;

		public Card card {get; private set;}

		public void SetAssignCharacter(Card card) {
			this.card = card;
			this.charaIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)this.card.cardId));
			this.status.Initialize(this.card);
			// The badge is shown with the count only when the card has been transmigrated at least
			// once; a count of 0 hides it.
			if(this.card.transmigrationCount > 0){
				Badge.Visible(true);
				Badge.setImage((int)this.card.transmigrationCount, true);
			}else{
				Badge.Visible(false);
			}
		}

		public void LockAssignCharacter() {
			ok.SetActive(false);
			ng.SetActive(true);

			character.SetActive(false);

			removeButton.interactable = false;

			lockButton.gameObject.SetActive(true);
			lockButton.interactable = true;

			empty = false;
		}

		public void OnAssignCharacter() {
			ok.SetActive(true);
			ng.SetActive(false);

			character.SetActive(true);

			removeButton.interactable = true;

			this.lockButton.gameObject.SetActive(false);
			this.lockButton.interactable = false;

			empty = false;
		}

		public void EmptyAssignCharacter() {
			ok.SetActive(true);
			ng.SetActive(false);

			character.SetActive(false);

			removeButton.interactable = false;

			this.lockButton.gameObject.SetActive(false);
			this.lockButton.interactable = false;

			empty = true;
		}

		/// <summary>
		/// Touches only the check and NG markers; the character, the buttons and the empty flag
		/// keep their current state.
		/// </summary>
		public void OkAssignCharacter() {
			ok.SetActive(true);
			ng.SetActive(false);
		}
	}
}
