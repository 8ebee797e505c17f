/*
 * Shows one purchasable entry of the event shop and turns clicks into an order request. SetItem
 * fills the name, icon, category, price and a stock-bounded quantity from a JSON item, then keeps
 * the item for later. The minus and plus buttons step the quantity and re-gate each other between
 * 1 and available_count. The order button raises OrderEvent with the stored item and the current
 * quantity. SetItem must run before any click, since every handler reads the stored item, and a
 * quantity of zero or below greys the row out and shows the sold-out marker.
 */
namespace Brirezo.View.Event16042201
{
    using Or.Serialization;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Components.UI;
    using Brirezo.Helpers;

    public class Event16042201ShopItem : MonoBehaviour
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

        private JsonDictionary _item;
        /// <summary>
        /// Key into the item's price dictionary; SetItem sets it before the price lookup.
        /// </summary>
        private string price_type = string.Empty;
        
        public void setPriceType(String _type){
            this.price_type = _type;
        }

        event Action<JsonDictionary, int> orderHandler;

        public event Action<JsonDictionary, int> OrderEvent {
            add { orderHandler += value; }
            remove { orderHandler -= value; }
        }


        private void Start()
        {


            minusButton.onClick.AddListener(OnClickMinus);
            plusButton.onClick.AddListener(OnClickPlus);
            orderButton.onClick.AddListener(OnClickOrder);
        }

        private void OnClickMinus()
        {
            quantity.number--;
            minusButton.interactable = quantity.number > 1;
            // Plus stays enabled only below stock: with available_count 3, reaching 3 disables it
            // while minus stays enabled.
            plusButton.interactable = quantity.number < (int)_item["available_count"];
        }

        private void OnClickPlus()
        {
            quantity.number++;
            minusButton.interactable = quantity.number > 1;
            plusButton.interactable = quantity.number < (int)_item["available_count"];
        }

        private void OnClickOrder()
        {
            if (orderHandler != null) {
                orderHandler(_item, quantity.number);
            }
        }

        public void SetItem(JsonDictionary item, int eventPoint, String _price_type)
        {
            setPriceType(_price_type);
            goodsName.text = (string)item["name"];

            goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

            JsonDictionary prices = (JsonDictionary)item["price"];
            // When the key is absent or its price is not positive, the shown price and the order
            // button's state are left as they were.
            if(prices.ContainsKey(this.price_type)){
                if((int)prices[this.price_type] > 0){

                    price.number = (int)prices[this.price_type];
                    orderButton.interactable = ((int)prices[this.price_type]) <= eventPoint;


                }
            }

            categorySelector.selectedKey = (string)item["type"];

            // Clamps the quantity already on the widget to stock: 3 with available_count 2 becomes
            // 2, and with stock 0 it becomes 0, which triggers the sold-out state below.
            quantity.number = Math.Min((int)item["available_count"], quantity.number);

            minusButton.interactable = quantity.number > 1;
            plusButton.interactable = quantity.number < (int)item["available_count"];

            // Runs after the affordability check, so a sold-out row disables the order button even
            // when the points would suffice.
            SetSoldOutIfNoStock();

            _item = item;
        }

        private void SetSoldOutIfNoStock()
        {
            if (quantity.number > 0) {
                return;
            }

            foreach (var colorMatrix in gameObject.GetComponentsInChildren<UIColorMatrix>()) {
                colorMatrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
            }

            orderButton.interactable = false;
            soldOut.SetActive(true);
        }
    }
}
