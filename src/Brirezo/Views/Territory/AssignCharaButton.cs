using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Net;
using Brirezo.Models;
using Brirezo.Types;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Territory
{
	/// <summary>
	/// A button for one character, disabled and marked when that card cannot be assigned.
	/// </summary>
	public class AssignCharaButton : MonoBehaviour 
	{
		public Button charaButton;
		public GameObject failImg;

		public JsonDictionary cardInfo {get; private set;}


		/// <summary>
		/// Sets up the button from the building info and the card info.
		/// </summary>
		public void SetAssignCharaButton (JsonDictionary selectBuildingInfo, JsonDictionary cardInfo)
		{
			this.cardInfo = cardInfo;
			// The failure mark and interactable state are reset first, so a reused button does
			// not keep the previous card's state.
			failImg.SetActive (false);
			charaButton.interactable = true;

			//編成済み
			if (cardInfo.ContainsKey ("deck_index")) {
				charaButton.interactable = false;
				failImg.SetActive (true);

			} else {
				JsonCollection buildingAssignedCards = (JsonCollection)selectBuildingInfo ["assign_cards"];
				foreach (JsonDictionary i in buildingAssignedCards) {
					// Matching uses card_id, not the sequence id, so any copy of a character
					// already in the building is blocked.
					if (this.cardInfo["card_id"].ToString () == i["card_id"].ToString ()) {
						charaButton.interactable = false;
						failImg.SetActive (true);
						break;
					}
				}
			}
		}
	}
}
