/*
 * Holds the references the transmigration confirm popup fills in: header, decide button, card
 * icon, status widgets, required item text and cost text.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class TransmigrationConfirmView : Brirezo.Core.View
	{
		public PopupHeader header;
		public Button decideButton;
		public UnityEngine.UI.Image cardIcon;
		public UnitBasicStatus unitBasicStatus;
		public global::Brirezo.Views.Transmigration.UnitParams unitParams;
		public Text needItemNameText;
		public NumericText needMoneyValueText;
	}
}
