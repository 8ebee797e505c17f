/*
 * Shows one unit's result: Initialize fills labels, image, badge and the starting level and exp
 * from the card and an optional growth dictionary. Play animates exp text and gauge from pre-gain
 * to final values, refilling the gauge once per gained level through OnCompleteGauge. Skip jumps
 * straight to the final values. OnComplete runs once, may start a class-up or career-up animation,
 * then raises CompleteEvent for the owning panel set. Empty hides the panel and marks it complete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Components.BattleResult;
using Brirezo.Helpers;
using Or.DI;
using Brirezo.Services;
using Brirezo.Commands;
using DI = Or.DI;

namespace Brirezo.Views.Event16102801
{	
    public class Event16102801UnitStatusPanel : MonoBehaviour
    {
        public GameObject    content;
        public UnityEngine.UI.Image    baseImage;
        public UnityEngine.UI.Image    leaderIcon;
        public Text     unitHonorCode;
        public Text     unitName;
        public NumericText	level;
        public JobIcon    jobIcon;
        public JobRankStars    jobRankStars;
        public UnitParams    unitParams;
		public GameObject       firstBath;
        public UILWFObject    levelupUI;
        public UILWFObject    classupUI;
        public CountAnimator    expText;
        public GaugeAnimator    expGauge;
        public ImageSelector    expGaugeImage;
        public TransmigrateIcon    badge;

        public event Action CompleteEvent;
        /// <summary>
        /// While true, Play and Skip do nothing; Empty sets it and Initialize clears it.
        /// </summary>
        public bool    isCompleted;

        private JsonDictionary m_card;
        private bool m_isGrowth;
        /// <summary>
        /// Level-ups still to animate, decremented each time a gauge run ends.
        /// </summary>
        private int  m_levelupCount;
        private int  m_levelTo;
        private int  m_expFrom;
        private int  m_expTo;
        private float m_expGaugeFrom;
        private float m_expGaugeTo;
        public void Initialize (JsonDictionary card, JsonDictionary growth) {
            isCompleted = false;
            content.SetActive (true);

            m_card         = card;
            leaderIcon.enabled      = card["leader"] == 1;
            if(!string.IsNullOrEmpty(card["honor_code"])){
                unitHonorCode.text = card["honor_code"];
                unitHonorCode.gameObject.SetActive(true);
            }
            else{
                unitHonorCode.gameObject.SetActive(false);
            }
            unitName.text = card["card_name"];
            jobIcon.Initialize (card["job_id"]);
            jobRankStars.Refresh(
                card["job_rank"],
                card["max_job_rank"]
            );
            unitParams.InitializeDictionary ( card, growth );
            // Without a growth dictionary, the damaged result image is loaded instead of the
            // normal one.
            var isDamaged = growth == null;
            var cardId = card["card_id"];
            var imageBase = isDamaged ? ImageHelper.GetCharaDamagedResultPath(cardId) : ImageHelper.GetCharaResultPath(cardId);
            baseImage.GetComponent<ImageLazyLoader> ().Load (imageBase);
			if (card.ContainsKey ("is_first_bath") && card ["is_first_bath"]) {
				firstBath.SetActive (true);
			}
			// Hidden first so a reused panel does not keep a badge from an earlier card.
			badge.Visible (false);
			if(card["transmigration_count"] > 0){
				badge.Visible( true );
				badge.setImage(card["transmigration_count"], false);
			}



			var baseExp = card["base_exp"];
            var exp = card["exp"];
            var nextExp = card["next_exp"];
            // Growth is animated only when the growth dictionary carries "exp".
            m_isGrowth = growth != null && growth.ContainsKey("exp");
            if (m_isGrowth) {
                var growthExp = growth["exp"];
                m_levelupCount = growth.ContainsKey ("level") ? growth["level"] : 0;
                m_levelTo = card["level"];
                // Exp before the gain, for example exp 1200 and growth exp 300 give 900.
                m_expFrom = exp - growthExp;
                m_expTo = exp;
                // Measured against the current level's bounds, so pre-gain exp below base_exp
                // gives 0: base 1000, exp 1200, next 2000, growth 300 leaves -100, shown as an
                // empty gauge.
                m_expGaugeFrom = GetExpGaugeValue (baseExp, m_expFrom, nextExp);
                m_expGaugeTo = (int)(nextExp) <= 0 ? 1f : GetExpGaugeValue (baseExp, m_expTo, nextExp);
                // update empty values
                level.number = m_levelTo - m_levelupCount;
                expText.value = m_expFrom;
                expGauge.value = m_expGaugeFrom;
            } else {
            	m_levelTo = card["level"];
                level.number = (int)m_card["level"];
                expText.value = exp;
                expGauge.value = (int)(nextExp) <= 0 ? 1f : GetExpGaugeValue (baseExp, exp, nextExp);
            }
        }

        /// return isLevelup
        public bool Play () {
            if (isCompleted) {
                return false;
            }
            if (m_isGrowth) {
                var to = m_expGaugeTo;
				var plusTo = m_expGaugeTo;
                if (m_levelupCount > 0) {
                    // Total gauge distance: from 0.5 with two level-ups ending at 0.25 gives 0.5 +
                    // 1 + 0.25 = 1.75.
                    to = 1f - m_expGaugeFrom + m_levelupCount - 1f + m_expGaugeTo;
                    // The gauge target counts whole fills, which PlayGauge caps at 1.
                    plusTo = m_levelupCount + m_expGaugeTo;
                }
                expText.Play (m_expFrom, m_expTo, to, null);
                // Removed before adding so repeated Play calls do not subscribe twice.
                expGauge.CompleteEvent -= OnCompleteGauge;
                expGauge.CompleteEvent += OnCompleteGauge;
                PlayGauge (m_expGaugeFrom, plusTo);
                return true;
            } else {
                OnComplete ();
                return false;
            }
        }
        public void Skip () {
            if (isCompleted) {
                return;
            }
            if (m_isGrowth) {
                expText.Skip ();
                expGauge.Skip ();
                // Jumps every display to the post-gain values that the animation would have
                // reached.
                level.number = m_levelTo;
                expText.value = m_expTo;
                expGauge.value = m_expGaugeTo;
            }
            OnComplete ();
        }
        public void PlayUpValue () {
            unitParams.PlayUpValue ();
        }
        public void Empty () {
            isCompleted = true;
            content.SetActive (false);
            classupUI.gameObject.SetActive (false);
            badge.Visible( false );
            firstBath.SetActive (false);
        }

        /// <summary>
        /// Progress between base and next exp; non-positive progress is clamped to 0, for example
        /// base 100, exp 150, next 200 gives 0.5.
        /// </summary>
        private static float GetExpGaugeValue (int baseExp, int exp, int nextExp) {
        	var value = exp - baseExp;
            return value <= 0 ? 0f : (float)value / (float)(nextExp - baseExp);
        }

        private void OnCompleteGauge () {
            // The count is tested before it is decremented. With two level-ups the gauge runs 0 to
            // 1, then to m_expGaugeTo, and the third end sees 0 and completes.
            if (m_levelupCount-- > 0) {
				var sound = DI.Container.Get<SoundService> ();
				sound.Se.Load ("_30750100", ()=>{
					sound.Se.Play ("_30750100", true);
				});
                // Each gauge end with level-ups left plays the level-up effects, bumps the level
                // label and refills from empty.
                levelupUI.PlayOnce (2);
                level.number += 1;
                PlayGauge (0f, m_levelupCount + m_expGaugeTo);
            } else {
                OnComplete ();
            }
        }
        private void OnComplete () {
            // Skip, Play and the gauge callback can all reach here, and the guard keeps completion
            // to once.
            if (isCompleted) {
                return;
            }
            isCompleted = true;
            // Class-up shows when level is maxed but job rank is not; career-up below needs rank
            // maxed too, so at most one of them plays.
            if ((int)m_card["level"] >= (int)m_card["max_level"] && m_card["job_rank"] < m_card["max_job_rank"]) {
                expGaugeImage.selectedKey = "max";
                classupUI.gameObject.SetActive (true);
                classupUI.Play ("classUpMC");
            }
            if ((int)m_card["level"] >= (int)m_card["max_level"] && m_card["job_rank"] >= m_card["max_job_rank"] &&
                 m_card["transmigration_count"] < m_card["max_transmigration_count"]) {
				expGaugeImage.selectedKey = "max";
                classupUI.gameObject.SetActive (true);
                classupUI.Play ("careerUpMC");
            }
            CompleteEvent ();
        }
        /// <summary>
        /// Targets above one are capped at a full gauge, and the third argument is the distance
        /// covered.
        /// </summary>
        private void PlayGauge (float from, float to) {
            to = to < 1 ? to : 1f;
            expGauge.Play (from, to, to - from);
        }
    }
}
