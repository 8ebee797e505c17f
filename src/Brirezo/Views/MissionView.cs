/*
 * Holds the mission screen's references: header, category toggles in one group, the deadline
 * label, and the row container with the row prefab that MissionAction clones.
 */
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class MissionView : Brirezo.Core.View
	{
		public PopupHeader header;
		public ToggleGroup tabButtons;
		public Toggle allButton;
		public Toggle mainButton;
		public Toggle dailyButton;
		public Toggle weeklyButton;
		public Toggle tutorialButton;
		public Toggle eventButton;
		public Text limitText;			// 受け取り期限

		public VerticalLayoutGroup content;
		public GameObject listItem;
	}
}
