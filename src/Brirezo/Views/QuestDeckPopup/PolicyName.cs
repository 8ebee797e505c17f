/*
 * Shows the policy name of a deck's leader card by matching the card's policy_type against the
 * rows of policyTypes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Components;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Helpers;
using System.Linq;
using Brirezo.Queries;

namespace Brirezo.Views.QuestDeckPopup
{
	
	public class PolicyName : MonoBehaviour
	{
        public Text missionName;

        public void SetMissionName(JsonDictionary selectDeck, PolicyTypes policyTypes)
        {
            // Each early return leaves missionName's text as it was: when there is no cards key,
            // no card with leader 1, or no row with that policy type.
            if (!selectDeck.ContainsKey("cards"))
                return;
            var cards = (JsonCollection)selectDeck["cards"];
            var hit = (JsonDictionary)cards.Where(i => (int)i["leader"] == 1).FirstOrDefault();
            if (hit == null)
                return;

            var rows = policyTypes.rows.Where(i => i.policyType == (int)hit["policy_type"]).FirstOrDefault();
            if (rows == null)
                return;

            missionName.text = rows.policyName;
        }
	}
}
