/*
 * Holds the food shop popup's UI references: the required and owned food labels, the selected
 * pack's food and magic labels, the step and confirm buttons, and the header.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class Event16052701FoodShopView : Brirezo.Core.View
	{
		public Text foodNeedCount;
		public Text foodHaveCount;
		public Text buyCount;
		public Text magicNeedCount;
		public Button minusButton;
		public Button plusButton;
		public Button replaceButton;
		public PopupHeader header;
	}
}
