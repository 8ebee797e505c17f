/*
 * Main event screen view: a header and lazily loaded title image, how-to, special buy and
 * dedication buttons, a next-temple time display, a lucky-bag object, two content parents and a
 * black overlay.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views {
	public class Event17010101View : Brirezo.Core.View {
		public PopupHeader	header;
		public ImageLazyLoader titleImage;
		public Button		howToButton;
		public Button		spBuyButton;
		public GameObject	nextTempleAt;
		public ImageSelector nextTempleTime;
		public Button		dedicationButton;
		public GameObject	luckybag;
		public Transform	content;
		public Transform	content2;
		public GameObject	black;
	}
}
