/*
 * Holds the confirm popup's UI references: the food amount text, the two alternative panels for
 * enough and too little magic, and the header with its close button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class Event16122801FoodShopConfirmView : global::Brirezo.Core.View
	{
		public UnityEngine.UI.Text foodCount;
		public global::Brirezo.Views.ResourceFoodShop.Sufficiency sufficiency;
		public global::Brirezo.Views.ResourceFoodShop.Shortage shortage;
		public global::Brirezo.Components.PopupHeader header;
	}
}
