/*
 * Fills the office panel with its description, a level label, the card count over its limit and
 * the maximum deck count taken from the user status.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class OfficeInfo : MonoBehaviour {

	    public Text detailText;

	    public Text levelText;

	    public Text charaCountText;

	    public Text partyCountText;

	    public void Initialize(JsonDictionary info, UserStatus status) {
	        charaCountText.text = status.cardCount + "/" + status.maxCardCount;
	        detailText.text = (string)info["current"]["description"];
	        // When current has a state, the level shown is one less than the stored level, so
	        // stored 3 shows Lv2. Without a state the level is shown as stored.
	        if (info["current"]["state"] == null) {
	            levelText.text = "Lv" + ((string)info["current"]["level"]);
	        } else {
	            levelText.text = "Lv" + ((int)info ["current"] ["level"] - 1);
	        }
	        partyCountText.text = status.deckMax.ToString();
	    }
	}

}
