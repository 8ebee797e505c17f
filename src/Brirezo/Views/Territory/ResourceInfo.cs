/*
 * Fills the resource panel with its description, its level and the recovery amounts for food,
 * wood, stone and iron.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class ResourceInfo : MonoBehaviour {

	    public Text detail;

	    public Text level;

	    public Text food;

	    public Text wood;

	    public Text stone;

	    public Text iron;

	    public void SetResourceInfo(JsonDictionary resourceInfo, JsonDictionary resourceStatus) {
	        detail.text = (string)resourceInfo["current"]["description"];
	        // As in the other territory panels, a non-null state shows the stored level minus one,
	        // so stored 2 shows Lv1.
	        if (resourceInfo["current"]["state"] == null) {
	            level.text = "Lv" + ((string)resourceInfo["current"]["level"]);
	        } else {
	            level.text = "Lv" + ((int)resourceInfo["current"]["level"] - 1);
	        }	        
	        // The recovery values are converted with ToString, so they display whether they are
	        // stored as numbers or as strings.
	        food.text = resourceStatus["recover_food"].ToString();
	        wood.text = resourceStatus["recover_wood"].ToString();
	        stone.text = resourceStatus["recover_stone"].ToString();
	        iron.text = resourceStatus["recover_iron"].ToString();
	    }

	}

}
