/*
 * Drives one unit's result panel. It fills name, job, stats and portrait from a Card. When the
 * growth dictionary has an exp entry, it animates the experience count and gauge from the
 * pre-battle to the post-battle value, with a level-up effect and sound for each level gained.
 * Play starts the count and gauge. Each time the gauge finishes, OnCompleteGauge either runs the
 * next level-up and restarts from empty or calls OnComplete. OnComplete runs once per Initialize,
 * shows class-up or career-up effects and raises CompleteEvent for the owning list.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using Or.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.BattleResult
{
    public class UnitStatusPanel : MonoBehaviour
    {
        public GameObject    content;
        public UnityEngine.UI.Image         baseImage;
        public UnityEngine.UI.Image         leaderIcon;
        public Text          unitHonorCode;
        public Text          unitName;
        public NumericText   level;
        public JobIcon       jobIcon;
        public JobRankStars  jobRankStars;
        public UnitParams    unitParams;
        public GameObject    deathImage;
        public UILWFObject   levelupUI;
        public UILWFObject   classupUI;
        public CountAnimator expText;
        public GaugeAnimator expGauge;
        public ImageSelector expGaugeImage;
        public TransmigrateIcon badge;
        /// <summary>
        /// True once the panel has finished or is empty; Initialize resets it to false.
        /// </summary>
        public bool isCompleted;

        Card m_card;
        bool m_isGrowth;
        int  m_levelupCount;
        int  m_levelTo;
        int  m_expFrom;
        int  m_expTo;
        float m_expGaugeFrom;
        float m_expGaugeTo;

        public event Action CompleteEvent;

        public void Initialize(Card card, JsonDictionary growth)
        {
            isCompleted = false;
            content.SetActive(true);

            m_card = card;
            leaderIcon.enabled = card.leader;
            // The honor code label is only shown here and is not hidden for a later card without
            // one.
            if (!string.IsNullOrEmpty(card.honorCode))
            {
                unitHonorCode.text = card.honorCode;
                unitHonorCode.gameObject.SetActive(true);
            }
            unitName.text = card.cardName;
            jobIcon.Initialize(card.jobId);
            jobRankStars.Refresh(card.jobRank, card.maxJobRank);
            unitParams.Initialize(card, growth);

            // A null growth means the unit is shown as damaged, with a damaged portrait and the
            // death image.
            bool isDamaged = (growth == null);
            var cardId = (int)card.cardId;
            var imagePath = isDamaged ?
                ImageHelper.GetCharaDamagedResultPath(cardId) :
                ImageHelper.GetCharaResultPath(cardId);
            baseImage.GetComponent<ImageLazyLoader>().Load(imagePath);
            deathImage.SetActive(isDamaged);

            badge.Visible(false);
            if (card.transmigrationCount > 0)
            {
                badge.Visible(true);
                badge.setImage((int) card.transmigrationCount);
            }

            int baseExp = (int)card.baseExp;
            int exp = (int)card.exp;
            int nextExp = (int)card.nextExp;
            m_isGrowth = (
                growth != null &&
                growth.ContainsKey("exp")
            );
            // growth exp is the experience gained, so the count starts at exp minus that; growth
            // level is the number of levels gained, so the shown level starts that many below the
            // card's level.
            if (m_isGrowth)
            {
                int prevExp = (int)growth["exp"];
                m_levelupCount = growth.ContainsKey("level") ? (int) growth["level"] : 0;
                m_levelTo = (int)card.level;
                m_expFrom = exp - prevExp;
                m_expTo = exp;
                // Example: baseExp 100, nextExp 200, exp 180 and 50 gained with no level-up give a
                // count from 130 to 180 and a gauge from 0.3 to 0.8.
                m_expGaugeFrom = GetExpGaugeValue(baseExp, m_expFrom, nextExp);
                // A nextExp of zero or less shows the gauge full.
                m_expGaugeTo = (nextExp <= 0) ? 1f : GetExpGaugeValue(baseExp, m_expTo, nextExp);

                level.number = m_levelTo - m_levelupCount;
                expText.value = m_expFrom;
                expGauge.value = m_expGaugeFrom;
            }
            else
            {
                m_levelTo = (int)card.level;
                level.number = (int)m_card.level;
                expText.value = exp;
                expGauge.value = (nextExp <= 0) ? 1f : GetExpGaugeValue(baseExp, exp, nextExp);
            }
        }

        /// <summary>
        /// Returns true only when an animation was started, which UnitPanels uses to decide whether
        /// to play its sound.
        /// </summary>
        public bool Play()
        {
            if (isCompleted)
            {
                return false;
            }

            if (m_isGrowth)
            {
                float expTextSec = m_expGaugeTo;
                float expGaugeSec = m_expGaugeTo;
                if(m_levelupCount > 0)
                { 
                    // The text duration is counted in gauge fills, one second per fill: the rest of
                    // the first level, each full level-up, then the final fraction. The gauge
                    // target counts whole fills, which PlayGauge caps at 1.
                    expTextSec = 1f - m_expGaugeFrom + m_levelupCount - 1f + m_expGaugeTo;
                    // Example: two level-ups, gauge from 0.5 and ending at 0.25 give a text time
                    // of 0.5 + 1 + 0.25 = 1.75 seconds and a gauge target of 2.25, which PlayGauge
                    // clips to run from 0.5 to 1 in 0.5 seconds.
                    expGaugeSec = m_levelupCount + m_expGaugeTo;
                }

                expText.Play(m_expFrom, m_expTo, expTextSec);
                // Removing before adding means that repeated Play calls leave a single handler.
                expGauge.CompleteEvent -= OnCompleteGauge;
                expGauge.CompleteEvent += OnCompleteGauge;
                PlayGauge(m_expGaugeFrom, expGaugeSec);
                return true;
            }
            else
            {
                OnComplete();
                return false;
            }
        }

        public void Skip()
        {
            if (isCompleted)
            {
                return;
            }

            if (m_isGrowth)
            {
                expText.Skip();
                expGauge.Skip();
                // Final level, count and gauge are written directly so the panel ends on its
                // post-battle values.
                level.number = m_levelTo;
                expText.value = m_expTo;
                expGauge.value = m_expGaugeTo;
            }
            OnComplete();
        }

        public void PlayUpValue()
        {
            unitParams.PlayUpValue();
        }
        public void Empty()
        {
            isCompleted = true;
            content.SetActive(false);
            deathImage.SetActive(false);
        }

        void OnCompleteGauge()
        {
            // The post-decrement tests the count before using it up. Continuing the example: 2
            // becomes 1 and the gauge runs 0 to 1, then 1 becomes 0 and it runs 0 to 0.25, then 0
            // fails the test and the panel completes. Each pass also adds one to the shown level,
            // so it ends at the card's level.
            if(m_levelupCount-- > 0)
            {
                SoundService sound = Container.Get<SoundService>();
                sound.Se.Load("_30750100", () =>
                {
                    sound.Se.Play("_30750100",true);
                });
                levelupUI.PlayOnce(2);
                
                ++level.number;
                PlayGauge(0f,m_levelupCount + m_expGaugeTo);
            }
            else
            {
                OnComplete();
            }
        }

        void OnComplete()
        {
            // This guard limits CompleteEvent to one raise per Initialize, whichever of Play, Skip
            // or the gauge path arrives first.
            if (isCompleted)
            {
                return;
            }
            isCompleted = true;

            if (m_card.canClassUp)
            {
                expGaugeImage.selectedKey = "max";
                classupUI.Play("classUpMC");
            }

            // If both flags are set, the career-up clip is played after the class-up one.
            if (m_card.canCareerUp)
            {
                expGaugeImage.selectedKey = "max";
                classupUI.Play("careerUpMC");
            }

            CompleteEvent();
        }

        void PlayGauge(float from, float to)
        {
            // The duration equals the distance filled, one second per full gauge, and the end is
            // capped at a full bar; a target of 2.25 becomes 1.
            to = (to >= 1f) ? 1f : to;
            expGauge.Play(from, to, to - from);
        }

        static float GetExpGaugeValue(int baseExp, int exp, int nextExp)
        {
            float value = exp - baseExp;
            // Gives the fraction of the way from baseExp to nextExp, with experience at or below
            // baseExp giving 0; baseExp 100, exp 150 and nextExp 200 give 0.5.
            return (value <= 0) ? 0f : value / (nextExp - baseExp);
        }
    }
}
