/*
 * Shows a card's name, its optional honor title and, when the card has transmigrated at least
 * once, a transmigration icon. The JSON overload wraps the raw record in a Card and passes it to
 * the Card overload, which updates all three widgets on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Components
{
	public class CardNameIndicator : MonoBehaviour {

		public Text honorText;
		public Text nameText;

		public TransmigrateIcon transmigrationIcon;



		//=====================================================/
		//
		//=====================================================/
		public void Change( Or.Serialization.JsonDictionary raw ){
			
			Change( new Card(raw) );
		}

		//=====================================================/
		// 
		//=====================================================/
		public void Change( Card card ){

			this.nameText.text = card.cardName;

			//肩書きがあるかどうかチェックしてからセット
			if(!string.IsNullOrEmpty(card.honorName)) {
				// A null or empty honorName hides the title object instead of showing a blank
				// label.
				this.honorText.gameObject.SetActive(true);
				this.honorText.text = card.honorName;
			} else {
				this.honorText.gameObject.SetActive(false);
			}
			
			//転生してたら転生マークを表示
			if( card.transmigrationCount > 0 ){
				this.transmigrationIcon.Visible(true);
				// The true argument selects the mini image. TransmigrateIcon reloads the image
				// only when the count differs from the one it last showed.
				this.transmigrationIcon.setImage((int)card.transmigrationCount, true);
			}else{
				this.transmigrationIcon.Visible(false);
			}
		}

	}
}
