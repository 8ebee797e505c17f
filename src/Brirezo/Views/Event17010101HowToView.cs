/*
 * Popup view holding a header and a single image for the how-to screen.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components;


namespace Brirezo.Views {
	public class Event17010101HowToView : Brirezo.Core.View {
		public Image image;
		public PopupHeader header;
	}
}
