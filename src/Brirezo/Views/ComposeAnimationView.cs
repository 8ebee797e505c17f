/*
 * Holds the animation players, message text, and tap and skip buttons of the compose animation
 * screen; the class has no logic of its own.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Views;
using Or.UI;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class ComposeAnimationView : Brirezo.Core.View {
		public LWFPlayer composePlayer;
		public LWFPlayer materialPlayer;
		public LWFPlayer chara2DPlayer;
		public LWFPlayer brenderPlayer;
		public Text message;
		public GameObject messageObj;
		public Button button;
		public Button skipButton;
	}
}
