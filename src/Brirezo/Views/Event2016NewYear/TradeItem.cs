/*
 * Drives one row of a trade list. SetItem fills in the name, category, icon and price from the
 * item JSON, and it enables ordering only when the held currency of the matching type covers the
 * price. It also clamps the chosen quantity to the stock. The plus and minus buttons step the
 * quantity within 1 and available_count, and the order button raises OrderEvent with the item and
 * the quantity. SetItem must run before any button is pressed, because the handlers read the item
 * that SetItem stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.Serialization;
using UniLinq;

namespace Brirezo.Views.Event2016NewYear
{
	public class TradeItem : MonoBehaviour
	{
		public Text goodsName;

		public ImageSelector categorySelector;

		public ImageLazyLoader goodsIconLoader;

		public NumericText quantity;

		public NumericText price;

		public ImageSelector priceTypeSelector;

		public UnityEngine.UI.Image background;

		public Button minusButton;

		public Button plusButton;

		public Button orderButton;

		public GameObject soldOut;

		private JsonDictionary _item;

		private System.Action<JsonDictionary, int> _OrderEvent;
		public event System.Action<JsonDictionary, int> OrderEvent
		{
			add {_OrderEvent += value;}
			remove {_OrderEvent -= value;}
		}

		// Use this for initialization
		void Start()
		{
			minusButton.onClick.AddListener(OnClickMinus);
			plusButton.onClick.AddListener(OnClickPlus);
			orderButton.onClick.AddListener(OnClickOrder);
		}

		void OnClickMinus()
		{
			quantity.number -= 1;
			minusButton.interactable = quantity.number > 1;
			// Plus stays on only below the stock. With available_count 3, a quantity of 2 leaves
			// plus on, and one more press reaches 3 and turns it off.
			plusButton.interactable = quantity.number < (int)_item["available_count"];
		}

		void OnClickPlus()
		{
			quantity.number += 1;
			minusButton.interactable = quantity.number > 1;
			plusButton.interactable = quantity.number < (int)_item["available_count"];
		}

		void OnClickOrder()
		{
			if(_OrderEvent != null)
			{
				_OrderEvent(_item, quantity.number);
			}
		}

		public void SetItem(JsonDictionary item, int mochiQuantity, int ticketQuantity)
		{
			goodsName.text = (string)item["name"];
			categorySelector.selectedKey = (string)item["type"];

			goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

			var jsonPrice = (JsonDictionary)item["price"];
			// The price comes from the first key of the price dictionary, so only that entry is
			// shown and compared.
			var key = item["price"].dictionary.Keys.First();
			price.number = (int)jsonPrice[key];
			if(item.ContainsKey("price_item_type") && (int)item["price_item_type"] != 0)
			{
				priceTypeSelector.selectedKey = item["price_item_type"].ToString();
				// Type 1 is compared against mochiQuantity and any other nonzero type against
				// ticketQuantity. A missing or zero type leaves the order button as it was.
				if((int)item["price_item_type"] == 1)
				{
					orderButton.interactable = (int)jsonPrice[key] <= mochiQuantity;
				}
				else
				{
					orderButton.interactable = (int)jsonPrice[key] <= ticketQuantity;
				}
			}

			price.number = (int)jsonPrice[key];

			// Clamps a quantity kept from an earlier item: 5 with available_count 3 becomes 3, and
			// a stock of 0 gives 0, which SetSoldOutIfNoStock then picks up.
			quantity.number = System.Math.Min((int)item["available_count"], quantity.number);

			minusButton.interactable = quantity.number > 1;
			plusButton.interactable = quantity.number < (int)item["available_count"];

			SetSoldOutIfNoStock();

			_item = item;
		}

		void SetSoldOutIfNoStock()
		{
			if(quantity.number > 0)
			{
				return;
			}
			foreach(var matrix in gameObject.GetComponentsInChildren<UIColorMatrix>())
			{
				matrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
			}

			orderButton.interactable = false;
			soldOut.SetActive(true);
		}
	}
}
