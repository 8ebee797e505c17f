/*
 * Holds the confirmation popup's references: the target card icon with its names and cost, the
 * close and compose buttons, and a group of icon parts for each material.
 */
using UnityEngine;
using Brirezo.Components;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class ComposeConfirmationView : Brirezo.Core.View {
		[System.Serializable]
		public class SackCardGroup {
			public CardBoxIcon sackCard;
			public GameObject icon;
			public GameObject level;
			public GameObject rank;
			public GameObject jobIcon;

		}
		public SackCardGroup[] group;

		public Button closeButton;
		public CardBoxIcon composeCard;
		public Text honorName;
		public Text cardName;
		public Text cost;
		public Button composeButton;
	}
}
