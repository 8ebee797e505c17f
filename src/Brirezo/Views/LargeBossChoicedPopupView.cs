/*
 * Scene references for the choiced popup: panel objects indexed in Panels order, three buttons and
 * one equipment stats widget.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views;

namespace Brirezo.Views
{
	public class LargeBossChoicedPopupView : Brirezo.Core.View {
		public GameObject[] PanelItems;
		public Button DecideButton;
		public Button CancelButton;
		public Button ConfirmButton;
		public LargeBossEquipmentParam GrowthEqParam;
  }
}
