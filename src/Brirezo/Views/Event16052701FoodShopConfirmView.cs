/*
 * Holds the confirm popup's UI references: the gained-food label, the sufficiency and shortage
 * panels, and the header.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class Event16052701FoodShopConfirmView : Brirezo.Core.View
	{
		public Text foodCount;
		public ResourceFoodShop.Sufficiency sufficiency;
		public ResourceFoodShop.Shortage shortage;

		public PopupHeader header;
	}
}
