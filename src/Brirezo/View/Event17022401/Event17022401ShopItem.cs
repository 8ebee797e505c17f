/*
 * Drives one row of the event shop. SetItem fills the name, icon, category, price and a quantity
 * stepper from a lineup entry. The order button raises OrderEvent with that entry and the chosen
 * quantity. The minus and plus handlers keep the quantity between 1 and the entry's
 * available_count by switching each button off at its limit. A quantity of zero or below greys the
 * row out and marks it sold out.
 */
using System;
using Or.Serialization;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.Event17022401
{
    public class Event17022401ShopItem : MonoBehaviour
    {
        public Text goodsName;
        public ImageSelector categorySelector;
        public ImageLazyLoader goodsIconLoader;
        public NumericText quantity;
        public NumericText price;
        public UnityEngine.UI.Image background;
        public Button minusButton;
        public Button plusButton;
        public Button orderButton;
        public ImageSelector orderButtonSelector;
        public GameObject soldOut;

        /// <summary>
        /// Raised by the order button with the stored entry and current quantity; nothing happens
        /// if no handler is attached.
        /// </summary>
        public event Action<JsonDictionary, int> OrderEvent;

        /// <summary>
        /// Entry passed to SetItem; the stepper handlers read its available_count, so they rely on
        /// SetItem having run first.
        /// </summary>
        private JsonDictionary _item;
        private string price_type = string.Empty;

        public void setPriceType(string _type)
        {
            price_type = _type;
        }

        private void Start()
        {
            this.minusButton.onClick.AddListener(OnClickMinus);
            this.plusButton.onClick.AddListener(OnClickPlus);
            this.orderButton.onClick.AddListener(OnClickOrder);
        }

        private void OnClickMinus()
        {
            this.quantity.number -= 1;
            // The count is never clamped here; the bounds hold because a button at its limit stops
            // taking clicks. For example, with available_count 3, reaching 3 disables plus.
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)this._item["available_count"];
        }

        private void OnClickPlus()
        {
            this.quantity.number += 1;
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)this._item["available_count"];
        }

        private void OnClickOrder()
        {
            if (this.OrderEvent != null)
            {
                this.OrderEvent(this._item, this.quantity.number);
            }
        }

        public void SetItem(JsonDictionary item, int eventPoint, string _price_type)
        {
            this.setPriceType(_price_type);
            this.goodsName.text = (string)item["name"];
            this.goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));
            var item_price = (JsonDictionary)item["price"];
            // Price and order state are set only for a positive price under price_type; otherwise
            // those widgets keep their previous values.
            if (item_price.ContainsKey(price_type) && (int)item_price[price_type] > 0)
            {
                this.price.number = (int)item_price[price_type];
                // Only one unit is checked against the points here; the confirm popup checks the
                // total for the chosen quantity.
                this.orderButton.interactable = (int)item_price[price_type] <= eventPoint;
            }
            this.categorySelector.selectedKey = (string)item["type"];
            // Caps the starting quantity at the stock; stock 0 gives 0, which SetSoldOutIfNoStock
            // then treats as sold out.
            this.quantity.number = Math.Min((int)item["available_count"], this.quantity.number);
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)item["available_count"];
            this.SetSoldOutIfNoStock();
            this._item = item;
        }

        private void SetSoldOutIfNoStock()
        {
            if (this.quantity.number > 0) return;
            foreach (UIColorMatrix uiColorMatrix in this.gameObject.GetComponentsInChildren<UIColorMatrix>())
            {
                // Greys every UIColorMatrix anywhere under this row.
                uiColorMatrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
            }
            this.orderButton.interactable = false;
            this.soldOut.SetActive(true);
        }
    }
}
