/*
 * Right-side compose panel holding the target slot, the material slots, the coin cost and the
 * compose and remove-all buttons. Initialize and RemoveAllCharacters reset the slots and disable
 * both buttons. SetSackChara enables the buttons only when the cost is non-zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;

namespace Brirezo.Views.Compose {
	public class RightMenu : MonoBehaviour {
		public ComposeChara composeChara;
		public SackCharacters sackCharacters;

		public Button composeButton;
		public Image composeButton_Coin;
		public Text coinCount;
		public Button allRemoveButton;

		public void Initialize(Card selectComposeCard) {
			this.composeChara.SetComposeChara(selectComposeCard);
			this.sackCharacters.Initialize();
			this.coinCount.text = "0";
			ComposeButtonEnable(false);
			//合成対象が決まっていない or 維持対象以外がいない場合は「すべて外す」ボタンはdisable
			this.allRemoveButton.interactable = false;
		}

		public void SetSackChara(Card[] selectSackCards, int cost) {
			
			// Both buttons follow the cost: 0 disables them and any other value enables them.
			if( cost == 0 ){
				ComposeButtonEnable(false);
				this.allRemoveButton.interactable = false;
			}else{
				ComposeButtonEnable(true);
				this.allRemoveButton.interactable = true;
			}

			this.coinCount.text = cost.ToString();
			this.sackCharacters.SetSackChara(selectSackCards);
		}

		public void RemoveAllCharacters() {
			this.composeChara.RemoveComposeChara();
			this.sackCharacters.Initialize();
			ComposeButtonEnable(false);
			//合成対象が決まっていない = 維持対象以外がいないので「すべて外す」ボタンはdisable
			this.allRemoveButton.interactable = false;
		}

		/// <summary>
		/// Besides setting interactable, tints the coin icon and cost text: white when enabled,
		/// opaque half-grey when disabled.
		/// </summary>
		public void ComposeButtonEnable(bool _isEnable){
			composeButton.interactable = _isEnable;
			if( _isEnable )
			{
				composeButton_Coin.color = new Color( 1f,1f,1f,1f );
				coinCount.color          = new Color( 1f,1f,1f,1f );
			}else{
				composeButton_Coin.color = new Color( 0.5f,0.5f,0.5f,1f );
				coinCount.color          = new Color( 0.5f,0.5f,0.5f,1f );
			}
		}
	}
}
