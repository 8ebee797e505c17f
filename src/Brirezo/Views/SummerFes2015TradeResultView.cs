/*
 * Holds the references that the result action fills with the ordered item's name, quantity,
 * category and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class SummerFes2015TradeResultView : Brirezo.Core.View
	{
		public Button cancelButton;
		public Button confirmButton;
		public Text itemName;
		public NumericText quantity;
		public ImageSelector category;
		public ImageLazyLoader itemIcon;
	}
}
