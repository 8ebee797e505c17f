/*
 * Fills one unit's summary display from a card dictionary: job icon, optional leader icon, name,
 * optional honor labels, job rank stars and an experience gauge with level, exp, fill fraction and
 * tint flag. Initialize is the only entry point and reads keys such as "level", "exp" and
 * "max_level" without checking that they exist.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views.Event16102801
{
	public class Event16102801UnitBasicStatus : MonoBehaviour
	{
		public UnityEngine.UI.Image leaderIconUI;
        public Text unitHonorCodeNameUI;
        public Text unitHonorNameUI;
        public Text unitNameUI;
        public JobIcon jobIconUI;
        public UnitExpGauge gaugeUI;

        public void Initialize (JsonDictionary card)
        {

            // ジョブアイコン表示
            jobIconUI.Initialize (card ["job_id"]);
            // The leader icon is optional in the inspector; when the field is unset or the card
            // lacks "leader", the icon keeps its current state.
            if (leaderIconUI != null && card.ContainsKey ("leader")) {
            	leaderIconUI.enabled = card ["leader"];
            }
            // 絆コードネーム・絆名
            unitNameUI.text = card ["card_name"];
            // The honor name is shown only when the key exists with a non-empty value, and hidden
            // otherwise; an unassigned label is left alone.
            if (card.ContainsKey("honor_name") && !string.IsNullOrEmpty(card["honor_name"]) && unitHonorNameUI != null) {
				unitHonorNameUI.text = card["honor_name"];
				unitHonorNameUI.gameObject.SetActive (true);
			} else if ( unitHonorNameUI != null)  {
				unitHonorNameUI.gameObject.SetActive (false);
			}
			if (card.ContainsKey("honor_code") && !string.IsNullOrEmpty(card["honor_code"]) && unitHonorCodeNameUI != null) {
				unitHonorCodeNameUI.text = card["honor_code"];
				unitHonorCodeNameUI.gameObject.SetActive (true);
			} else if ( unitHonorCodeNameUI != null)  {
				unitHonorCodeNameUI.gameObject.SetActive (false);
			}
			gaugeUI.jobRankStars.Refresh(
				card["job_rank"],
				card["max_job_rank"]
			);

            // ゲージ
            gaugeUI.lv  = card["level"];
            gaugeUI.exp = card["exp"];
            // Fraction of the current level filled, for example base_exp 100, exp 150, next_exp
            // 200 gives 50 / 100 = 0.5; a next_exp of 0 shows a full gauge.
            gaugeUI.gaugeValue = (long)card["next_exp"] == 0 ? 1f : (float)((int)card["exp"] - (int)card["base_exp"]) / (float)((int)card["next_exp"] - (int)card["base_exp"]);
            // 炎
            var isCompleteMaxClass = (int)card["level"] >= (int)card["max_level"] &&
                (int)card["job_rank"] >= (int)card["max_job_rank"] &&
                (int)card["transmigration_count"] < (int)card["max_transmigration_count"];
            var isImcompleteCareer = ( (int)card["level"] >= (int)card["max_level"] && (int)card["job_rank"] < (int)card["max_job_rank"] );
			// Same as isImcompleteCareer OR isCompleteMaxClass: tint is on whenever level is at
			// max and either job rank can still rise, or rank is maxed and transmigration count is
			// below its max.
			gaugeUI.tint = isImcompleteCareer ?  true : isCompleteMaxClass;

        }
    }
}
