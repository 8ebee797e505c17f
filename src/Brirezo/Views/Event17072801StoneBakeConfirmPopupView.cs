/*
 * Inspector references for the stone grill confirmation: the caution object, need and have labels,
 * and the confirm and close buttons.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Views.Item;

namespace Brirezo.Views
{
	public class Event17072801StoneBakeConfirmPopupView : Brirezo.Core.View
	{
		public GameObject text_caution;
		public Text text_needCount;
		public Text text_haveCount;
		public Button confirmButton;
		public Button closeButton;
	}
}
