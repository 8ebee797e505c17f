/*
 * Displays one regular shop entry: SetItem writes the name and price and keeps the dictionary, and
 * the button wired in Start hands that dictionary to OrderEvent subscribers, so a click before
 * SetItem passes null.
 */
using System;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.MagicShop
{
	public class MagicShopItem : MonoBehaviour
	{
		public Text goodsName;
		public NumericText price;
		public UnityEngine.UI.Image background;
		public Button orderButton;
		private JsonDictionary _item;
		public event Action<JsonDictionary> OrderEvent;

		// Use this for initialization
		void Start()
		{
			orderButton.onClick.AddListener(OnClickOrder);
		}

		void OnClickOrder()
		{
			if (OrderEvent != null)
			{
				OrderEvent(_item);
			}
		}

		public void SetItem(JsonDictionary item)
		{

			goodsName.text = (string)item["name"];
			price.text = (string)item["price"];
			_item = item;
		}
	}
}
