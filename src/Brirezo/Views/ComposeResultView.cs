/*
 * Holds the result screen's references: the character image, names and job, base status, the
 * NormalStatus and Bonus panels, the level-up, extension and rank-up animation players, and the
 * next and skip buttons.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Helpers;
using Or.UI;
using Brirezo.Views.Compose;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class ComposeResultView : Brirezo.Core.View {
		public ImageLazyLoader charaImg;
		public Text honorName;
		public Text charaName;
		public Text jobName;
		public JobIconImage jobIcon;
		public UnitBasicStatus unitStatus;
		public NormalStatus normalStatus;
		public Brirezo.Views.Compose.Bonus bonus;
		public Or.UI.LWFPlayer levelupPlayer;
		public Or.UI.LWFPlayer extensionPlayer;
		public Or.UI.LWFPlayer[] rankUpPlayers;
		public Button nextButton;
		public Button skipButton;
	}
}
