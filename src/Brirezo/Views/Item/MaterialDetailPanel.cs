using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components.UI;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Views.Item
{
	/// <summary>
	/// Detail panel for a sellable material. A null item hides the layout. Any other item fills in
	/// its icon, name, description, unit price, quantity and total price. The sell button only
	/// raises SellEvent, leaving the sale to the listener.
	/// </summary>
	public class MaterialDetailPanel : DetailPanel
	{
		public GameObject layout;
		public ImageLazyLoader icon;
		public Text itemName;
		public Text description;
		public NumericText uniPrice;
		public NumericText quantity;
		public NumericText price;
		public Button sellButton;

		public event Action SellEvent;

		private void Awake()
		{
			// The panel stays hidden until SetItem gets a non-null item.
			layout.SetActive(false);
			sellButton.onClick.AddListener(OnClickSell);
		}

		private void OnClickSell()
		{
			if (SellEvent != null)
			{
				SellEvent();
			}
		}

		public override void SetItem(JsonDictionary item)
		{
			if (item == null)
			{
				layout.SetActive(false);
				return;
			}

			layout.SetActive(true);

			icon.Load(ImageHelper.GetItemIconPath((int)item["image_id"]), -1f, false);
			itemName.text = (string)item["item_name"];
			description.text = (string)item["description"];
			uniPrice.number = (int)item["price"];
            // A missing quantity counts as 0, which also makes the total 0.
            quantity.number = (item.ContainsKey("quantity")) ? (int)item["quantity"] : 0;
			// The total is read back from the two numeric fields, so a unit price of 120 and a
			// quantity of 3 shows 360.
			price.number = uniPrice.number * quantity.number;
		}
	}
}
