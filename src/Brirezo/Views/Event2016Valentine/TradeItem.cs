/*
 * Fills one exchange-list row from a lineup entry: the name, a category sprite, a lazily loaded
 * icon, the price with thousands separators, and whether ordering is allowed. The order button is
 * enabled when the price fits the given chocolate count, but an unavailable entry overrides that
 * by graying the row, disabling the button and showing the sold-out marker. A click raises
 * OrderEvent with the stored entry and quantity 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using Or.Serialization;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views.Event2016Valentine
{
    public class TradeItem : MonoBehaviour
    {
        public Text goodsName;
        public ImageSelector categorySelector;
        public ImageLazyLoader goodsIconLoader;
        public Text price;
        public UnityEngine.UI.Image background;
        public Button orderButton;
        /// <summary>
        /// Subscribers receive the stored entry and a quantity of 1.
        /// </summary>
        public event Action<JsonDictionary, int> OrderEvent;
        public GameObject soldOut;

        private JsonDictionary _item;

        void Start (){
            orderButton.onClick.AddListener(OnClickOrder);
        }

        void OnClickOrder ()
        {
            if (OrderEvent != null){
                OrderEvent(_item, 1);
            }
        }

        public void SetItem (JsonDictionary item, long chocoCount)
        {
            goodsName.text = (string)item["name"];
            categorySelector.selectedKey = (string)item["type"];
            goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));
            var digits = item["price"].ToString();
            // Inserts a comma after each digit group that is followed by a multiple of three
            // digits, so "1234567" becomes "1,234,567" and "999" is unchanged.
            digits = Regex.Replace(digits, @"(\d{1,3})(?=(?:\d{3})+(?!\d))", "$1,");
            price.text = digits;
            if((long)item["price"] <= chocoCount){
                orderButton.interactable = true;
            } else {
                orderButton.interactable = false;
            }
            // Stored before the stock check because SetSoldOutIfNoStock reads it.
            _item = item;
            SetSoldOutIfNoStock();
        }

        void SetSoldOutIfNoStock ()
        {
            if ((bool) _item["available"]) {
                return;
            }
            // Applies the 0.7 grayscale to every UIColorMatrix under this row.
            foreach (UIColorMatrix uiColorMatrix in gameObject.GetComponentsInChildren<UIColorMatrix>()) {
                uiColorMatrix.colorMatrix = ColorMatrix.Grayscale (0.7f);
            }
            orderButton.interactable = false;
            soldOut.SetActive (true);
        }
    }
}
