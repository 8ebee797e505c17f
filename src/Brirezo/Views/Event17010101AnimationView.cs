/*
 * View holding three LWF players for the character, shine and new-year animations.
 */
using UnityEngine;
using Brirezo.Core;
using Or.UI;

namespace Brirezo.Views {
	public class Event17010101AnimationView : Brirezo.Core.View {
		public LWFPlayer charaPlayer;
		public LWFPlayer shinePlayer;
		public LWFPlayer newYearPlayer;
	}
}
