/*
 * Holds the result popup's widgets: the item name text and the confirm and close buttons.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class MagicShopResultView : Brirezo.Core.View
	{
		public Text itemName;
		public Button confirmButton;
		public Button closeButton;
	}
}
