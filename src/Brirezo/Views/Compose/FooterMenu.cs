/*
 * Fills the footer for the compose target card with the experience gauge, level, job rank stars,
 * name, job and awakening rank slots, then resets the gained-experience readout to 0; SetExp later
 * updates that readout and makes it visible.
 */
using UnityEngine;
using Brirezo.Models;
using Brirezo.Components;
using UnityEngine.UI;

namespace Brirezo.Views.Compose {
	public class FooterMenu : MonoBehaviour {
		public UnityEngine.UI.Text jobName;
		public JobIconImage jobIcon;
		public AwakeRanks awakeRanks;
		public GameObject getExpImg;
		public Text expText;

		public Brirezo.Components.UnitExpGauge expGauge;
		public CardNameIndicator charaName;

		public void SetFotterMenu(Card composeCard, string jobName) {
			// The gauge shows progress within the current level. Example: baseExp 100, exp 150 and
			// nextExp 200 give 50 / 100 = 0.5; a nextExp of 0 or less shows a full gauge.
			long nextExp = composeCard.nextExp - composeCard.baseExp;
			long currentExp = composeCard.exp - composeCard.baseExp;
			this.expGauge.gaugeValue = composeCard.nextExp <= 0 ? 1 : (float)currentExp / (float)nextExp;
			this.expGauge.exp = (int)composeCard.exp;
			this.expGauge.lv = (int)composeCard.level;
			this.expGauge.jobRankStars.Refresh(composeCard.jobRank, composeCard.maxJobRank);
			this.expGauge.tint = composeCard.tintExpGauge;
			this.charaName.Change(composeCard);
			this.jobName.text =jobName;
			this.jobIcon.jobId = (int)composeCard.jobId;

			// A slot is shown when its index is below maxExtensionCount and selected when below
			// extensionCount. Example: max 3 and count 1 show three slots with only the first
			// selected, and hide the rest.
			for (int i = 0; i < awakeRanks.awakeRanks.Length; i++) {
				if (composeCard.maxExtensionCount - (long)1 >= i) {
					this.awakeRanks.awakeRanks[i].gameObject.SetActive(true);
					if (composeCard.extensionCount > i) {
						this.awakeRanks.awakeRanks[i].state = "select";
					}
					else {
						this.awakeRanks.awakeRanks[i].state = "unselect";
					}
				}
				else {
					this.awakeRanks.awakeRanks[i].gameObject.SetActive(false);
				}
			}
			
			this.getExpImg.SetActive(true);
			this.expText.text = "0";
		}

		public void SetExp(int exp) {
			this.getExpImg.SetActive(true);
			this.expText.gameObject.SetActive(true);
			this.expText.text = exp.ToString();
		}
	}
}
