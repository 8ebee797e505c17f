/*
 * Fills one mission row from a mission JSON dictionary and reports a confirm click back to whoever
 * subscribed. Initialize sets the background by tab category, the new badge, the name, an optional
 * progress count and the prize. It chooses the button state from the attained and confirmed flags
 * and stores the sheet and mission ids. The get button then raises ConfirmEvent with those ids and
 * the shown mission name.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using Or.Serialization;

namespace Brirezo.Views.Mission
{
	public class ListItem : MonoBehaviour
	{
		public Sprite shinestoneIcon;
		public Sprite foodIcon;

		public ImageSelector bg;
		public ImageLazyLoader categoryIcon;

		public Text missionNameText;

		public Text achievementText;
		public UnityEngine.UI.Image prizeIcon;
		public ImageLazyLoader prizeIconLoader;
		public Text prizeNameText;

		public Button getButton;
		public UnityEngine.UI.Image confirmedButton;
		public UnityEngine.UI.Image confirmedImage;

		public GameObject newIcon;
		public GameObject achievement;

		/// <summary>
		/// Set in Initialize and passed back unchanged through ConfirmEvent so the listener can
		/// identify the mission on the server.
		/// </summary>
		public Int32 _sheetId;
		public Int32 _missionId;

		public event Action<Int32, Int32, String> ConfirmEvent;

		public void Initialize (JsonDictionary raw)
		{
			// MissionAction.MergeMission adds tab_category from the parent sheet when it is
			// missing, so rows built there always carry this key.
			bg.selectedKey = raw["tab_category"].ToString();
			if ((Boolean)raw["new"]) {
				newIcon.gameObject.SetActive (true);
			} else {
				newIcon.gameObject.SetActive (false);
			}

			missionNameText.text = (String)raw["mission_name"];

			// Progress text appears only for counted missions; with current_count "3" and percount
			// 5 it reads "3/5".
			if ((Int32)raw["percount"] > 0) {
				achievementText.text = (String)raw["current_count"] + "/" + (String)raw["percount"];
				achievementText.gameObject.SetActive(true);
			} else {
				achievementText.gameObject.SetActive(false);
			}

			prizeNameText.text = (String)raw["prize_name"];

			// Three states: not attained shows a disabled button, attained but unconfirmed enables
			// the button with the achievement mark, and confirmed hides the button and shows the
			// confirmed images.
			if ((Boolean)raw["attained"]) {
				if ((Boolean)raw["confirmed"]) {
					getButton.gameObject.SetActive (false);
					achievement.gameObject.SetActive (true);
					confirmedButton.gameObject.SetActive (true);
					confirmedImage.gameObject.SetActive (true);
				} else {
					achievement.gameObject.SetActive (true);
					getButton.interactable = true;
					getButton.gameObject.SetActive (true);
				}
			} else {
				getButton.interactable = false;
				getButton.gameObject.SetActive (true);
			}

			_sheetId = (Int32)raw["sheet_id"];
			_missionId = (Int32)raw["mission_id"];

			bg.gameObject.SetActive (true);
			categoryIcon.gameObject.SetActive (true);
			missionNameText.gameObject.SetActive (true);
			prizeIcon.gameObject.SetActive (true);
			prizeNameText.gameObject.SetActive (true);

			var iconPath = ImageHelper.GetMissionImagePath("CategoryIcon", "category_" + (String)raw["category"]);
			categoryIcon.Load(iconPath);

			var prizeIconPath = (String)raw["prize_icon_path"];
			// Checked in order; if no substring matches, the prize sprite keeps its prefab value.
			if (prizeIconPath.Contains("shine_stone")) {
				prizeIcon.sprite = shinestoneIcon;
			} else if (prizeIconPath.Contains("food")) {
				prizeIcon.sprite = foodIcon;
			} else if (prizeIconPath.Contains("item")) {
				// to get itemID
				var selectInt = Regex.Match(prizeIconPath, @".*/(?<key>.*?)_1.png").Groups["key"].Value;
				var itemId = Int32.Parse(selectInt);

				var itemIconPath = ImageHelper.GetItemIconPath(itemId);
				prizeIconLoader.Load(itemIconPath);
			}

			getButton.onClick.AddListener(OnClickConfirm);
		}

		/// <summary>
		/// Raises the event only when a listener is attached; MissionAction attaches one right
		/// after Initialize.
		/// </summary>
		private void OnClickConfirm()
		{
			if (ConfirmEvent != null) {
				ConfirmEvent (_sheetId, _missionId, missionNameText.text.ToString ());
			}
		}
	}
}
