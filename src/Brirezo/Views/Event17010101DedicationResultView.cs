/*
 * View exposing a lazily loaded item icon, name and detail texts, and a button for the dedication
 * result.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Helpers;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class Event17010101DedicationResultView : Brirezo.Core.View {
		public ImageLazyLoader itemIcon;
		public Text			   itemName;
		public Text			   detail;
		public Button		   button;
	}
}
