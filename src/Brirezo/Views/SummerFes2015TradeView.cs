/*
 * Holds the trade screen's references: a shop item object, the scroll list, the home and top
 * buttons, and a numeric counter.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class SummerFes2015TradeView : Brirezo.Core.View
	{
		public GameObject ShopItem;
		public Brirezo.Components.UI.ScrollRect scrollRect;
		public HorizontalLayoutGroup items;
		public Button homeButton;
		public Button topButton;
		public NumericText mableQuantity;
	}
}
