/*
 * Popup view. Text objects and Text components share indexes, and the header carries the close
 * button.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views {
	public class Event16083101UpdatePopupView : Brirezo.Core.View {
		public GameObject[] TextObj;
		public Text[] Texts;
		public PopupHeader header;
	}
}
