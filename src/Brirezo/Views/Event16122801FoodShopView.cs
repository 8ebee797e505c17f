/*
 * Holds the food shop popup's UI references: texts for needed food, held food, selected food and
 * its magic cost, the minus and plus steppers for the lineup, the button that opens the confirm
 * popup, and the header.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class Event16122801FoodShopView : global::Brirezo.Core.View
	{
		public UnityEngine.UI.Text foodNeedCount;
		public UnityEngine.UI.Text foodHaveCount;
		public UnityEngine.UI.Text buyCount;
		public UnityEngine.UI.Text magicNeedCount;
		public UnityEngine.UI.Button minusButton;
		public UnityEngine.UI.Button plusButton;
		public UnityEngine.UI.Button replaceButton;
		public global::Brirezo.Components.PopupHeader header;
	}
}
