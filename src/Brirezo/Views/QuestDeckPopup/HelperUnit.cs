/*
 * Shows a helper unit by passing the raw JSON to the indicator and setting a position label from
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Components;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Views;

namespace Brirezo.Views.QuestDeckPopup
{
	
	public class HelperUnit : MonoBehaviour
	{
		public Text helper_unit_text;
        public Text unit_type_text;
        	public DeckUnitIndicator	indicator_obj;
		


		public void Initialize(JsonObject raw)
		{
			indicator_obj.Initialize(raw);
			// Requires a preferred_back value; true selects 後衛 and false selects 前衛.
			unit_type_text.text = (bool)raw["preferred_back"] ? "後衛" :  "前衛";
		}
	}
}
