/*
 * Renders one purchasable row in the shop list and reports orders. SetItem fills the name, icon,
 * price and currency from an item dictionary. It decides whether ordering is allowed from the
 * user's balance or from the event shop's exchange item quantity. It also clamps the chosen
 * quantity to available_count and greys the row as sold out at zero. The plus and minus buttons
 * step the quantity within 1 to available_count, and the order button raises OrderEvent with the
 * stored item, quantity and shop dictionary.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Brirezo.View.Shop {
	public class ShopItem : MonoBehaviour {
		public Text goodsName;
		public ImageSelector categorySelector;
		public ImageLazyLoader goodsIconLoader;
		public NumericText quantity;
		public NumericText price;
		public ImageSelector priceTypeSelector;
		public ImageLazyLoader priceTypeIcon;
		public UnityEngine.UI.Image background;
		public Button minusButton;
		public Button plusButton;
		public Button orderButton;
		public ImageSelector orderButtonSelector;
		public GameObject soldOut;
		public GameObject newIcon;

		void Start()
		{
			minusButton.onClick.AddListener(OnClickMinus);
			plusButton.onClick.AddListener(OnClickPlus);
			orderButton.onClick.AddListener(OnClickOrder);
		}

		void OnClickMinus()
		{
			// Minus is disabled at 1 and plus at available_count, so the step buttons keep the
			// quantity in that range. Both read _item, so SetItem must have run first.
			quantity.number -= 1;
			minusButton.interactable = quantity.number > 1;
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
			// The third argument is m_Shop, which is null for rows set without shop data.
			if(OrderEvent != null) {
				OrderEvent(_item, quantity.number, m_Shop);
			}
		}

		public event Action<JsonDictionary, int, JsonDictionary> OrderEvent;

		private JsonDictionary _item;
		private JsonDictionary m_Shop;
		
		public void SetItem(JsonDictionary item, JsonDictionary ShopDic = null)
		{
			// Without shop data the row has no shop.
			if(ShopDic == null){
				m_Shop = null;
			}
			goodsName.text = (string)item["name"];
			categorySelector.selectedKey = (string)item["type"];
			goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

			// Price keys are tried in the order money, magic, battle_coin, and the first one
			// present sets the shown currency. Magic orders are always enabled here, while money
			// and battle_coin are compared with the user's balance.
			JsonDictionary priceParam = (JsonDictionary)item["price"];
			if (priceParam.ContainsKey("money"))
			{
				price.number = (int)priceParam["money"];
				priceTypeSelector.selectedKey = "money";
				priceTypeIcon.gameObject.SetActive(false);
				orderButtonSelector.selectedKey = "order";
				orderButton.interactable = (int)priceParam["money"] <= Container.Get<UserService>().resource.money;
			}

			else if (priceParam.ContainsKey("magic"))
			{
				price.number = (int)priceParam["magic"];
				priceTypeSelector.selectedKey = "magic";
				priceTypeIcon.gameObject.SetActive(false);
				orderButtonSelector.selectedKey = "order";
				orderButton.interactable = true;
			}

			else if (priceParam.ContainsKey("battle_coin"))
			{
				price.number = (int)priceParam["battle_coin"];
				priceTypeSelector.selectedKey = "battle_coin";
				priceTypeIcon.gameObject.SetActive(false);
				orderButtonSelector.selectedKey = "trade";
				orderButton.interactable = (int)priceParam["battle_coin"] <= Container.Get<UserService>().resource.battleCoin;
			}
			// When the shop data carries an item, the price is read under the key equal to that
			// item's item_id, and the item's icon replaces the currency display. Ordering requires
			// the price to be at most the held quantity, so a price of 30 against 25 held disables
			// it.
			if(ShopDic != null){
				m_Shop = ShopDic;
				if(ShopDic.ContainsKey("item")) {
					price.number = (int)priceParam[ShopDic["item"].dictionary["item_id"].ToString()];
					priceTypeIcon.Load(ImageHelper.GetShopResourcePath((string)ShopDic["item"].dictionary["image_id"]));
					orderButton.interactable = (int)priceParam[ShopDic["item"].dictionary["item_id"].ToString()] <= (int)ShopDic["item"].dictionary["quantity"];
					priceTypeSelector.gameObject.SetActive(false);
					orderButtonSelector.selectedKey = "trade";
				}
			}
			newIcon.SetActive(((int)item["new"] == 1 ? true : false));
			// Quantity keeps its previous value unless it exceeds available_count. For example, 5
			// with available_count 3 becomes 3, and zero stock gives 0, which SetSoldOutIfNoStock
			// turns into the sold-out state.
			quantity.number = Math.Min((int)item["available_count"], quantity.number);
			minusButton.interactable = quantity.number > 1;
			plusButton.interactable = quantity.number < (int)item["available_count"];
			SetSoldOutIfNoStock();
			// _item is stored last; the step buttons above were set from item directly.
			_item = item;
		}

		void SetSoldOutIfNoStock()
		{
			if(quantity.number > 0) {
				return;
			}

			// Every UIColorMatrix under the row is greyed, and the order button is disabled
			// regardless of the price checks in SetItem.
			foreach(var matrix in gameObject.GetComponentsInChildren<UIColorMatrix>()) {
				matrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
			}

			orderButton.interactable = false;
			soldOut.SetActive(true);
		}
	}
}
