/*
 * Event screen view with quest, vote and three update buttons, a header with a home button, and
 * background sprites chosen by platform.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views {
	public class Event16083101View : Brirezo.Core.View {
		public Button QuestButton;
		public Button VoteButton;
		public Button update1Button;
		public Button update2Button;
		public Button update3Button;
		public PopupHeader header;
		public Sprite[] bgImages;
		public Image bgImage;
	}
}
