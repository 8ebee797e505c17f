/*
 * Holds the confirm button, item name, quantity, category selector, icon loader and header of a
 * trade order result screen.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class Event2016NewYearTradeOrderResultView : Brirezo.Core.View 
	{
		public Button confirmButton;
		public Text itemName;
		public NumericText quantity;
		public ImageSelector category;
		public ImageLazyLoader itemIcon;
		public PopupHeader header;
	}
}
