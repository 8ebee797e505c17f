/*
 * Fills the product panel's description and level label.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class ProductInfo : MonoBehaviour {

	    public Text detail;

	    public Text level;

	    public void SetProductInfo(JsonDictionary productInfo) {
	        detail.text = (string)productInfo["current"]["description"];
	        // When current has a state, the level shown is the stored level minus one, so stored 4
	        // shows Lv3.
	        if (productInfo["current"]["state"] == null) {
	            level.text = "Lv" + ((string)productInfo["current"]["level"]);
	        } else {
	            level.text = "Lv" + ((int)productInfo["current"]["level"] - 1);
	        }
	    }
	}

}
