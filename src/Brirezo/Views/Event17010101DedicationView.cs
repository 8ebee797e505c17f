/*
 * View exposing a popup header, a needed-count text, a caution object and an order button for
 * dedication.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using UnityEngine.UI;
using Brirezo.Helpers;

namespace Brirezo.Views {
	public class Event17010101DedicationView : Brirezo.Core.View {
		public PopupHeader	header;
		public Text			needCount;
		public GameObject	caution;
		public Button		itemOrderButton;
	}
}
