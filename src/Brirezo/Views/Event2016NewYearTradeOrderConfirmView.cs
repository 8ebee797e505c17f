/*
 * Holds the fields of a trade order confirmation: header, name, quantity, category and icon,
 * description, order button, price icon selector, purchase count and a poor object.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearTradeOrderConfirmView : Brirezo.Core.View 
	{
		public PopupHeader header;
		public Text  itemName;
		public NumericText quantity;
		public ImageSelector category;
		public ImageLazyLoader itemIcon;
		public Text description;
		public Button orderButton;
		public ImageSelector icon;
		public NumericText purchase_item;
		public GameObject poor;
	}
}
