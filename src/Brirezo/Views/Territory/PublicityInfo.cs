/*
 * Fills the publicity panel with its description, its level and the effect text for the chosen
 * word and suffix.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class PublicityInfo : MonoBehaviour {

	    public Text detail;

	    public Text level;

	    public Text effect;

	    public void SetPublicityInfo(JsonDictionary publicityInfo, JsonDictionary effectInfo) {
	        detail.text = (string)publicityInfo["current"]["description"];
	        // As in the other territory panels, a non-null state shows one level lower than the
	        // stored level.
	        if (publicityInfo["current"]["state"] == null) {
	            level.text = "Lv" + ((string)publicityInfo["current"]["level"]);
	        } else {
	            level.text = "Lv" + ((int)publicityInfo["current"]["level"] - 1);
	        }
	        // If either the word or the suffix is missing, a fixed default effect text is shown;
	        // otherwise both are inserted into the sentence.
	        if (effectInfo ["word"] == null || effectInfo ["word_suffix"] == null) {
	        	effect.text = "経験者から履歴書が届く可能性が上昇\n有能な人材から履歴書が届く可能性がわずかに上昇";
	        } else {
	            effect.text = (string)effectInfo ["word"] + "から履歴書が届く可能性が上昇\n有能な人材から履歴書が届く可能性が" + (string)effectInfo ["word_suffix"];
	        }

	    }

	}

}
