/*
 * Holds the food-gain label and the header. It also holds the sufficiency and shortage panels; the
 * action shows only one, depending on owned magic.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class ResourceFoodShopConfirmationView : Core.View
	{
		public Text foodCount;
		public ResourceFoodShop.Sufficiency sufficiency;
		public ResourceFoodShop.Shortage shortage;
		public PopupHeader header;
	}
}
