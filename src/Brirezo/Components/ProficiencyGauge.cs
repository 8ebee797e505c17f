/*
 * Shows a proficiency level, the experience earned within that level and the experience the level
 * spans, filling one or two sliders and switching between normal and maximum-level visuals. Both
 * SetStatus overloads turn the cumulative values exp, current_level_need_exp and next_exp into
 * per-level numbers by subtracting the level's starting threshold, and treat a next_exp of 0 as
 * the maximum level. Both also look through the user's active effects for a gauge-up item to
 * decide whether its icon shows. The two-status overload also compares levels to trigger a
 * level-up animation and sound, and puts the new progress on the second slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Or.Serialization;
using Or.DI;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Components {
	public class ProficiencyGauge : MonoBehaviour {

		[SerializeField]
		private Slider m_gauge;

		[SerializeField]
		private Slider m_gauge2;

		[SerializeField]
			private Text m_levelText;

		[SerializeField]
			private NumericText m_currentExpText;

		[SerializeField]
			private NumericText m_needExpText;

		public Sprite normalSprite;
		public Sprite maxSprite;

		public UnityEngine.UI.Image target;
		public ImageSelector itemIcon;
		public UILWFObject levelupUI;

		public GameObject expArea;
		public GameObject maxArea;

	    public void SetStatus(JsonDictionary proficiencyStatus) {
	        // The values arrive as strings and are parsed here. Per-level progress is exp minus
	        // the level's start: for example, exp 150, start 100 and next 300 give 50 out of 200.
	        var currentLevelEXP = int.Parse((string)proficiencyStatus["exp"]) - int.Parse((string)proficiencyStatus["current_level_need_exp"]);
	        var currentLevelNeedEXP = int.Parse((string)proficiencyStatus["next_exp"]) - int.Parse((string)proficiencyStatus["current_level_need_exp"]);
	        bool isMax = int.Parse ((string)proficiencyStatus ["next_exp"]) == 0;

	        m_levelText.text = proficiencyStatus["level"].ToString();
	        m_currentExpText.text = currentLevelEXP.ToString();
	        m_needExpText.text = currentLevelNeedEXP.ToString();


			UserStatus userStatus = Container.Get<UserService>().status;
	        // Only the first effect whose effect_type matches the gauge-up type is used. With no
	        // match the result is null and the icon is hidden.
	        JsonDictionary effect = (JsonDictionary)userStatus.effects.Where(i => (int)i["effect_type"] == (int)ItemEffectType.PROFICIENCY_GAUGE_UP).FirstOrDefault();

			this.itemIcon.gameObject.SetActive (effect != null && effect.Count > 0);
	        target.sprite = !isMax ? normalSprite : maxSprite;

	        // At the maximum level the gauge is full. With zero progress it is 0 and no division
	        // happens. Otherwise 50/200 gives 0.25.
	        m_gauge.value = !isMax ? (currentLevelEXP != 0) ? ((float)currentLevelEXP / (float)currentLevelNeedEXP) : 0f : 1f;
			expArea.SetActive (!isMax);
			maxArea.SetActive (isMax);
	    }

	    public void SetStatus(JsonDictionary beforeProficiencyStatus, JsonDictionary afterProficiencyStatus) {
	        var beforeLevelEXP = int.Parse((string)beforeProficiencyStatus["exp"]) - int.Parse((string)beforeProficiencyStatus["current_level_need_exp"]);
	        var beforeNeedEXP = int.Parse((string)beforeProficiencyStatus["next_exp"]) - int.Parse((string)beforeProficiencyStatus["current_level_need_exp"]);
	        var afterLevelEXP = int.Parse((string)afterProficiencyStatus["exp"]) - int.Parse((string)afterProficiencyStatus["current_level_need_exp"]);
	        var afterNeedEXP = int.Parse((string)afterProficiencyStatus["next_exp"]) - int.Parse((string)afterProficiencyStatus["current_level_need_exp"]);
		    bool isMax = int.Parse ((string)afterProficiencyStatus ["next_exp"]) == 0;

            // A level-up is detected by comparing the levels as integers, while the level label
            // only uses the level's text form.
            bool isLevelUp = (int)afterProficiencyStatus["level"] > (int)beforeProficiencyStatus["level"];

            levelupUI.gameObject.SetActive(isLevelUp);

            if (isLevelUp)
            {
                var sound = Container.Get<SoundService>();
                // The sound is played inside the load callback, so playback waits until the clip
                // is loaded.
                sound.Se.Load("_30750100",() => {
                    sound.Se.Play("_30750100", true);
                });
                levelupUI.PlayOnce(2);
            }

			m_levelText.text = afterProficiencyStatus["level"].ToString();
			m_currentExpText.text = afterLevelEXP.ToString();
	        m_needExpText.text = afterNeedEXP.ToString();

			UserStatus userStatus = Container.Get<UserService>().status;
			JsonDictionary effect = (JsonDictionary)userStatus.effects.Where(i => (int)i["effect_type"] == (int)ItemEffectType.PROFICIENCY_GAUGE_UP).FirstOrDefault();
			this.itemIcon.gameObject.SetActive (effect != null && effect.Count > 0);
	        target.sprite = !isMax ? normalSprite : maxSprite;
	        // The first slider keeps the previous progress only when no level was gained. After a
	        // level-up it drops to 0, so the second slider shows the new level's fill. For
	        // example, before 50/200 and after 120/200 give 0.25 and 0.6.
	        m_gauge.value = !isMax ? (!isLevelUp && beforeLevelEXP != 0) ? ((float)beforeLevelEXP / (float)beforeNeedEXP) : 0f : 1f;
	        m_gauge2.value = !isMax ? (afterLevelEXP != 0) ? ((float)afterLevelEXP / (float)afterNeedEXP) : 0f : 1f;
			expArea.SetActive (!isMax);
			maxArea.SetActive (isMax);
	    }

	}

}
