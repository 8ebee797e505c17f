/*
 * Holds the header and the frame, list and data panels that AchievementAction switches between.
 */
using UnityEngine;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class AchievementView : Brirezo.Core.View
	{
		public PopupHeader header;
		public AchievementFrameUI frameMode;
		public AchievementListUI listMode;
		public AchievementDataUI dataMode;
	}
}
