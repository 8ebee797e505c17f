/*
 * Shows the party upgrade's level against its maximum, the magic cost of the next step and a row
 * of level markers. Button setup and the cost text go through an iOSMagicObjectSelector, which is
 * handed all three platform button and text variants. The level data comes from the current entry,
 * or from the next entry when there is no current one.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Types;
using Brirezo.Components.iOS;
using Brirezo.Components;
using Brirezo.Models;

namespace Brirezo.Views.Territory {
    public class PartyUp : MonoBehaviour {
		//　部活アップグレードボタン
		public GameObject[] button;
        public Text partyCount;

        public Text magicCount;

        public UnityEngine.UI.Button entryPartyUpButton;

        public Text magicCount_ios;

        public UnityEngine.UI.Button entryPartyUpButton_ios;
        
        public Text magicCount_google;

        public UnityEngine.UI.Button entryPartyUpButton_google;

        /// <summary>
        /// Taken from current when it exists, otherwise from next; it is set on each SetPartyUpInfo
        /// call.
        /// </summary>
        public int researchId { get; private set; }

		public iOSMagicObjectSelector selector;

		public void SetPartyUpInfo(JsonDictionary partyInfo) {
			selector.setActiveButton (entryPartyUpButton,entryPartyUpButton_ios,entryPartyUpButton_google);
			selector.setInteractable (true);

			JsonDictionary current = (JsonDictionary)partyInfo ["current"];
			JsonDictionary next = (JsonDictionary)partyInfo ["next"];
            int currentLevel = 0;
            // With no current entry the level is 0 and the maximum comes from next, so the initial
            // 3 is overwritten in both branches.
            int maxLevel = 3;
            int needMagic = 0;
            if (current != null) {
                currentLevel = (int)current["level"];
                maxLevel = (int)current["max_level"];
                researchId = (int)current["research_id"];
            } else {
                currentLevel = 0;
                maxLevel = (int)next["max_level"];
                researchId = (int)next["research_id"];

            }
            // The cost stays 0 when there is no next entry.
            if (next != null) {
                needMagic = (int)next ["need_magic"];
            }
            // Upgrading is disabled only when the level equals the maximum.
            if (currentLevel == maxLevel) {
				selector.setInteractable (false);
            }else{
				selector.setInteractable (true);
			}
                
            partyCount.text = currentLevel + "/" + maxLevel;
			selector.setMagicCountText (magicCount, magicCount_ios ,magicCount_google, "×" + needMagic);

			//現在のレベルに合わせて下部にあるレベル表示を変更
			for (int i = 0; i < button.Length; i++) {
				// Marker i is lit when the level is at least i. At level 0 only marker 0 is lit;
				// at level 2 markers 0 to 2 use onSprite.
				if (currentLevel >= i) {
					button [i].GetComponent<UnityEngine.UI.Image> ().sprite = button [i].GetComponent<UpperLimitReleaseButton> ().onSprite;
				}else{
					button [i].GetComponent<UnityEngine.UI.Image> ().sprite = button [i].GetComponent<UpperLimitReleaseButton> ().offSprite;
				}
			}
        }
    }
}
