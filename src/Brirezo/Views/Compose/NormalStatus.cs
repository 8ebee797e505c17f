/*
 * Shows a card's stats after composing and how much each went up. Each StatusGroup ties a key of
 * the JSON card and diff dictionaries to its two texts and an animation player. SetCharaStatus
 * writes the card values and then sets the awakening rank slots. SetBonusStatus shows the increase
 * label, with its animation, only for keys whose diff value is present and not "0".
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Models;
using System;
using Or.UI;

namespace Brirezo.Views.Compose {
	public class NormalStatus : MonoBehaviour {
		/// <summary>
		/// type holds the JSON key that is looked up in both card and diff.
		/// </summary>
		[System.Serializable]
		public class StatusGroup {
			public string type;
			public UnityEngine.UI.Text charaStatus;
			public UnityEngine.UI.Text bonusStatus;
			public LWFPlayer player;
		}
		[SerializeField]
		private StatusGroup[] statusGroups;
		public AwakeRanks ranks;
		public LWFPlayer[] players;
		
		public void SetCharaStatus(JsonDictionary synthesizeInfo) {
			var card = (JsonDictionary)synthesizeInfo["card"];
			var diff = (JsonDictionary)synthesizeInfo["diff"];
			foreach (var statusGroup in this.statusGroups) {
				if (card.ContainsKey(statusGroup.type)) {
					statusGroup.charaStatus.text = card[statusGroup.type].ToString();
				}
				else {
					// A key missing from card shows as 0.
					statusGroup.charaStatus.text = "0";
				}
			}
			SetAwakeRank(diff, card);
		}

		public void SetBonusStatus(JsonDictionary synthesizeInfo) {
			var diff = (JsonDictionary)synthesizeInfo["diff"];
			foreach (var statusGroup in this.statusGroups) {
				if (diff.ContainsKey(statusGroup.type)) {
					if (diff[statusGroup.type] != null && diff[statusGroup.type].ToString() != "0") {
						statusGroup.bonusStatus.gameObject.SetActive(true);
					
						// Loads and starts the animation only on this player's first use, so a
						// second call doesn't restart it.
						if (statusGroup.player.currentMovie == null) {
							string resourcePath = "lwf/sp_compose_bonus.lwfdata/sp_compose_bonus";
							statusGroup.player.Load(resourcePath);
							LWF.Movie mc = statusGroup.player.AttachMovie("upMC", null);
							mc.GotoAndPlay(1);
						}
						
						statusGroup.bonusStatus.text = (string)diff[statusGroup.type];
					}
					else {
						statusGroup.bonusStatus.gameObject.SetActive(false);
					}
				}
				else {
					statusGroup.bonusStatus.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Slots at or past max_extension_count are hidden, though their state is still set. With
		/// extension_count in diff, only the ranks held before composing are selected: card 3 and
		/// diff 1 select slots 0 and 1 and leave slot 2 unselected. Without it, the first
		/// extension_count slots are selected.
		/// </summary>
		void SetAwakeRank(JsonDictionary diff, JsonDictionary card) {
			for (var i = 0; i < this.ranks.awakeRanks.Length; i++) {
				this.ranks.awakeRanks[i].gameObject.SetActive(true);
				if (i > (int)card["max_extension_count"] - 1) {
					this.ranks.awakeRanks[i].gameObject.SetActive(false);
				}
				if (diff.ContainsKey("extension_count")) {
					if (i < (int)card["extension_count"] - (int)diff["extension_count"]) {
						this.ranks.awakeRanks[i].state = "select";
					}
					else {
						this.ranks.awakeRanks[i].state = "unselect";
					}
				}
				else if (i < (int)card["extension_count"]) {
					this.ranks.awakeRanks[i].state = "select";
				}
				else {
					this.ranks.awakeRanks[i].state = "unselect";
				}
			}
		}
	}
}
