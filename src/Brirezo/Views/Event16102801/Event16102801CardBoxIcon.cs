/*
 * Shows one card in the event's card box. Initialize copies the card dictionary's stats into the
 * star, job icon, level and lazily loaded portrait widgets, then chooses the frame and badge
 * states. Update counts down the card's break time and turns the break option panel off once it
 * runs out. HideFrame resets the badge and frames, and both Initialize and Empty call it.
 */
using System;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Views;
using Brirezo.Helpers;

namespace Brirezo.Views.Event16102801
{
	public class Event16102801CardBoxIcon : MonoBehaviour
	{
		public Action UpdateCardEvent;

		public Brirezo.Components.JobRankStars jobRankStarsUI;
		public Brirezo.Components.JobIcon jobIconUI;
		public Text levelUI;
		public GameObject normalFrame;
		public GameObject classUpFrame;
		public GameObject careerUpFrame;
		public TransmigrateIcon Badge;
		public CardBoxIconOption Option;
		public ImageLazyLoader image;
		public Button button;
		public JsonDictionary card;
		private float m_timer = 0f;
		/// <summary>
		/// Update uses this only as an on/off flag for the break countdown: any value above zero
		/// keeps it running, and zero stops it.
		/// </summary>
		private float m_startTime = 0;
		
		public void Initialize(JsonDictionary card, bool forceNormalFrame = false)
		{
			this.card = card;
			jobRankStarsUI.Refresh((int)card["job_rank"], (int)card["max_job_rank"]);
			jobIconUI.Initialize((int)card["job_id"]);
			levelUI.text = card["level"].ToString();
			image.GetComponent<ImageLazyLoader>().Stop();
			image.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)card["card_id"]));
			// Without a Badge, only the basic stats are set, and the frames, badge and break panel
			// keep their previous state.
			if (Badge == null)
			{
				return;
			}
			HideFrame();
			if (forceNormalFrame)
			{
				normalFrame.SetActive(true);
				return;
			}
			
			if ((int)card["transmigration_count"] > 0)
			{
				Badge.Visible(true);
				Badge.setImage((int)card["transmigration_count"], true);
			}
			// The class-up frame shows when level is capped but rank is not, and the career-up
			// frame when both are capped and transmigrations remain. The normal frame is switched
			// on in every case after this.
			if ((int)card["level"] >= (int)card["max_level"] && (int)card["job_rank"] < (int)card["max_job_rank"])
			{
				classUpFrame.SetActive(true);
			}
			else if ((int)card["level"] >= (int)card["max_level"] && (int)card["job_rank"] >= (int)card["max_job_rank"] && (int)card["transmigration_count"] < (int)card["max_transmigration_count"])
			{
				careerUpFrame.SetActive(true);
			}
			normalFrame.SetActive(true);
			
			m_timer = 0f;
			if (this.card.ContainsKey("break_rest_time_sec") && (int)this.card["break_rest_time_sec"] > 0)
			{
				Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventBreakSet);
				m_startTime = Time.deltaTime;
			}
			else
			{
				Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventBreakSet, false);
				m_startTime = 0;
			}
		}

		public void Empty()
		{
			image.gameObject.SetActive(false);
			jobRankStarsUI.gameObject.SetActive(false);
			jobIconUI.gameObject.SetActive(false);
			HideFrame();
		}

		private void HideFrame()
		{
			if (Badge != null)
			{
				Badge.Visible(false);
			}
			normalFrame.SetActive(false);
			classUpFrame.SetActive(false);
			careerUpFrame.SetActive(false);
		}
		
		void Update()
		{
			if (m_startTime <= 0) {
				return;
			}
			m_timer += Time.deltaTime;
			// The check runs only on frames where elapsed time lies within 0.04 s past a multiple
			// of 60. Example: with a 90 s break, a check at 120 s gives ceil(-30/60) = 0, so the
			// panel closes; at 60 s it gives ceil(0.5) = 1 and keeps running.
			if (m_timer % 60.0f <= 0.04f) {
				var temp = Mathf.CeilToInt(((float)card["break_rest_time_sec"] - m_timer)/ 60f);
				if (temp <= 0) {
					m_timer = 0;
					m_startTime = 0;
					Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventBreakSet, false);
				}
			}
		}
	}
}
