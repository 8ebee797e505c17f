/*
 * Holds the linkage popup's request and result texts and its linkage and close buttons.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class DebugLinkageView : Brirezo.Core.View {
		public Text requestText;
		public Text resultText;
		public Button linkageButton;
		public Button closeButton;
	}
}
