/*
 * Shows one shop item from a JSON dictionary and lets the player choose a quantity to order.
 * SetItem fills the labels, icon and price, clamps the quantity to available_count and sets the
 * buttons. Plus and minus step the quantity and re-check both buttons, and the order button raises
 * OrderEvent with the stored item and quantity.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.View.Shop
{
	public class SummerFes2015TradeShopItem : MonoBehaviour
	{
		public event Action<JsonDictionary, int> OrderEvent = delegate {};

		public Text goodsName;
		public ImageSelector categorySelector;
		public ImageLazyLoader goodsIconLoader;
		public NumericText quantity;
		public NumericText price;
		public UnityEngine.UI.Image background;
		public Button minusButton;
		public Button plusButton;
		public Button orderButton;
		public GameObject soldOut;

		private JsonDictionary _item;

		void Start()
		{
			minusButton.onClick.AddListener(OnClickMinus);
			plusButton.onClick.AddListener(OnClickPlus);
			orderButton.onClick.AddListener(OnClickOrder);
		}

		private void OnClickMinus()
		{
			//少なくとも1つ
			quantity.number -= 1;
			minusButton.interactable = quantity.number > 1;
			plusButton.interactable  = quantity.number < (Int32)_item["available_count"];
		}

		private void OnClickPlus()
		{
			quantity.number += 1;
			minusButton.interactable = quantity.number > 1;
			plusButton.interactable  = quantity.number < (Int32)_item["available_count"];
		}

		private void OnClickOrder()
		{
			if (OrderEvent != null) OrderEvent(_item, quantity.number);
		}

		public void SetItem(JsonDictionary item)
		{
			goodsName.text = (string)item["name"];
			categorySelector.selectedKey = (string)item["type"];

			goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((Int32)item["image_id"]));

			var priceInfo = (JsonDictionary)item["price"];
			// The price is the first value in the price dictionary, whatever its key.
			var p = (int)priceInfo.Values.ToArray()[0];
			price.number = p;

			// For example, available_count 3 with quantity 5 gives 3, leaving minus on and plus
			// off. An available_count of 0 gives 0 and a sold-out display.
			quantity.number = Math.Min((Int32)item["available_count"], quantity.number);
			minusButton.interactable = quantity.number > 1;
			plusButton.interactable  = quantity.number < (Int32)item["available_count"];

			SetSoldOutIfNoStock();

			// _item is stored only at the end, so the click handlers depend on SetItem having run.
			_item = item;
		}

		private void SetSoldOutIfNoStock()
		{
			if (quantity.number > 0) return ;
			
			foreach (var c in gameObject.GetComponentsInChildren<UIColorMatrix>()) {
				c.colorMatrix = ColorMatrix.Grayscale(0.7f);
			}

			orderButton.interactable = false;
			soldOut.SetActive(true);
		}
	}
}
