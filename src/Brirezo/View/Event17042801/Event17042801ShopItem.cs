/*
 * Shows one row of the event shop: name, icon, category, unit price and a quantity stepper for a
 * single lineup entry. SetItem fills the row from a JSON entry and must run before any button is
 * clicked, because the click handlers read _item. Start wires the three buttons, and the minus and
 * plus buttons keep the quantity between 1 and available_count by switching their own
 * interactability. Pressing order raises OrderEvent with the stored entry and the current
 * quantity. A zero quantity after SetItem greys the row and marks it sold out.
 */
using System;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Views;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.Event17042801 {
    /// <summary>
    /// Event shop list item view
    /// </summary>
    public class Event17042801ShopItem : MonoBehaviour {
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
        /// The lineup entry passed to SetItem; it is stored last so the stepper and order handlers
        /// can read available_count and pass the entry on.
        /// </summary>
        private JsonDictionary _item;
        /// <summary>
        /// Backing delegate for OrderEvent; it is null until something subscribes.
        /// </summary>
        private System.Action<JsonDictionary, int> cbb;
        /// <summary>
        /// Key into the entry's price dictionary, set by SetItem.
        /// </summary>
        string price_type = string.Empty;

        public event System.Action<JsonDictionary, int> OrderEvent {
            add { this.cbb += value; }
            remove { this.cbb -= value; }
        }

        public void setPriceType(string _type)
        {
            price_type = _type;
        }


        void Start() {
            this.minusButton.onClick.AddListener(this.OnClickMinus);
            this.plusButton.onClick.AddListener(this.OnClickPlus);
            this.orderButton.onClick.AddListener(this.OnClickOrder);
        }

        void OnClickMinus() {
            this.quantity.number -= 1;
            // The steppers do no bounds check themselves; disabling a button at a limit is what
            // stops the quantity leaving 1..available_count, e.g. with available_count 3 and
            // quantity 3 the plus button turns off.
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)this._item["available_count"];
        }

        void OnClickPlus() {
            this.quantity.number += 1;
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)this._item["available_count"];

        }

        void OnClickOrder() {
            if (this.cbb != null) {
                // Passes the entry as received from the lineup, so subscribers can read its price
                // and item_shop_id.
                this.cbb(this._item, this.quantity.number);
            }
        }

        /// <summary>
        /// Sets the item.
        /// </summary>
        /// <param name="item">購入データ</param>
        public void SetItem(JsonDictionary item, int eventPoint, string _price_type) {
            setPriceType(_price_type);

            this.goodsName.text = (string)item["name"];
            this.goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));
            JsonDictionary dic = (JsonDictionary)item["price"];
            // The price and the order button's state are set only for a key present with a
            // positive value; otherwise both keep their earlier values.
            if (dic.ContainsKey(price_type) && (int)dic[price_type] > 0)
            {
                this.price.number = (int)dic[price_type];
                // Compares the unit price, not price times quantity, with the event points; the
                // confirm popup checks the total.
                this.orderButton.interactable = (int)dic[price_type] <= eventPoint;

            }
            this.categorySelector.selectedKey = (string)item["type"];
            // Caps the quantity at the stock, e.g. available 5 and current 1 gives 1, and
            // available 0 gives 0, which triggers the sold-out state below.
            this.quantity.number = Math.Min((int)item["available_count"], this.quantity.number);
            this.minusButton.interactable = this.quantity.number > 1;
            this.plusButton.interactable = this.quantity.number < (int)item["available_count"];
            this.SetSoldOutIfNoStock();

            this._item = item;
        }

        void SetSoldOutIfNoStock() {
            if (this.quantity.number > 0) {
                return;
            }

            // Greys every UIColorMatrix under this row, including nested children, at strength
            // 0.7.
            foreach (UIColorMatrix colorMatrix in this.gameObject.GetComponentsInChildren<UIColorMatrix>()) {
                colorMatrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
            }

            this.orderButton.interactable = false;
            this.soldOut.SetActive(true);
        }
    }
}
