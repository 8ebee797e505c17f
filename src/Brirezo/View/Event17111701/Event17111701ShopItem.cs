/*
 * Shows one event shop item as a row and lets the player pick a quantity with the minus and plus
 * buttons, bounded below by 1 and above by the item's available_count. Pressing order raises
 * OrderEvent with the item and the chosen quantity. SetItem must run before any button is clicked,
 * because the click handlers read available_count from the stored _item. The price comes from the
 * price_type key or the "magic" key of the item's price dictionary. When the resulting quantity is
 * 0, the row is greyed out and marked sold out.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.Serialization;
using System;
using UniRx;

namespace Brirezo.View.Event17111701
{
    public class Event17111701ShopItem : MonoBehaviour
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

        public ImageSelector priceTypeSelector;
        public ImageLazyLoader priceTypeIcon;

        /// <summary>
        /// Set at the end of SetItem. The minus, plus and order handlers read it afterwards.
        /// </summary>
        private JsonDictionary _item;

        public event Action<JsonDictionary, int> OrderEvent;

        /// <summary>
        /// Key looked up in the item's price dictionary. SetItem overwrites it through setPriceType
        /// before reading prices.
        /// </summary>
        private string price_type = string.Empty;

        public void setPriceType( string _type )
        {
            //支払パターンの初期化
            price_type = _type; 
        }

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
            // Plus stays enabled only while below stock. For example, with available_count 3,
            // going from 3 down to 2 enables plus again, and minus stays on because 2 > 1.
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
            // Passes the whole item dictionary and the current quantity. No order is sent when
            // nothing has subscribed.
            if (OrderEvent != null) OrderEvent(_item, quantity.number);
        }

        public void SetItem(JsonDictionary item, int eventPoint, int stone_num, string _price_type) {
            
            //価格タイプを保存する
            setPriceType (_price_type);

            goodsName.text = (string)item["name"];
            goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

            JsonDictionary pricedict = (JsonDictionary)item["price"];

            // Both price blocks can run. If both keys hold positive prices, the "magic" block runs
            // second and overwrites the price and the order button state.
            if (pricedict.ContainsKey (price_type)
                && (int)pricedict [price_type] > 0) {
                price.number = (int)pricedict [price_type];
                // The order is allowed when the price is not above the points held. For example, a
                // price of 100 with eventPoint 100 enables the button.
                orderButton.interactable = (int)pricedict [price_type] <= eventPoint;
                priceTypeSelector.gameObject.SetActive (false);
            }

            if (pricedict.ContainsKey ("magic")
                && (int)pricedict ["magic"] > 0) {
                price.number = (int)pricedict ["magic"];
                orderButton.interactable = (int)pricedict ["magic"] <= stone_num;
                priceTypeSelector.selectedKey = "magic";
                priceTypeIcon.gameObject.SetActive (false);
            }

            categorySelector.selectedKey = (string)item["type"];
            // Keeps the current quantity unless it exceeds stock. For example, a quantity of 5
            // with available_count 2 becomes 2, and an available_count of 0 gives 0, which leads
            // to the sold-out state.
            quantity.number = Math.Min((int)item["available_count"], quantity.number);

            minusButton.interactable = quantity.number > 1;
            plusButton.interactable = quantity.number < (int)item["available_count"];

            // Runs after the button states are set, so a sold-out item ends with its order button
            // disabled whatever the price checks decided.
            SetSoldOutIfNoStock();

            this._item = item;
        }

        private void SetSoldOutIfNoStock()
        {
            // グローバル数量が0
            if (quantity.number > 0)
            {
                return;
            }
            foreach (var matrix in this.gameObject.GetComponentsInChildren<UIColorMatrix>())
            {
                // Applies the grayscale to every UIColorMatrix under this row, not only to the
                // icon.
                matrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
            }
            orderButton.interactable = false;
            soldOut.SetActive(true);
        }
    }
}
