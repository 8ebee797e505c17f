/*
 * Renders one shop lineup entry from a JSON dictionary and lets the player pick a quantity before
 * ordering. SetItem fills the labels, price and icon, clamps the quantity to the available stock,
 * sets the plus and minus buttons, greys the entry out when nothing is left, and then stores the
 * dictionary for the click handlers. The minus and plus handlers step the quantity and recompute
 * both button states against that stored stock count. The order button raises OrderEvent with the
 * stored dictionary and the current quantity, and the owning screen handles it.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.LargeBossShop {
  public class LargeBossShopItem : MonoBehaviour {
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
    public ImageSelector orderButtonSelector;
    public GameObject soldOut;

    /// <summary>
    /// Set at the end of SetItem. The button handlers read available_count from it, so SetItem must
    /// run before any click.
    /// </summary>
    private JsonDictionary _item;

    public event Action<JsonDictionary, int> OrderEvent;

    void Start() {
      minusButton.onClick.AddListener(OnClickMinus);
      plusButton.onClick.AddListener(OnClickPlus);
      orderButton.onClick.AddListener(OnClickOrder);
    }

    void OnClickMinus() {
      // The button states recomputed below keep the quantity between 1 and available_count: minus
      // is enabled only above 1, and plus only below the stock.
      quantity.number -= 1;

      minusButton.interactable = quantity.number > 1;
      plusButton.interactable = quantity.number < (int)_item["available_count"];
    }

    void OnClickPlus() {
      quantity.number += 1;

      minusButton.interactable = quantity.number > 1;
      plusButton.interactable = quantity.number < (int)_item["available_count"];
    }

    void OnClickOrder() {
      if (OrderEvent != null) {
        OrderEvent(_item, quantity.number);
      }
    }

    public void SetItem(JsonDictionary item) {
      goodsName.text = (string)item["name"];
      categorySelector.selectedKey = (string)item["type"];
      goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

      var prices = (JsonDictionary)item["price"];
      // When both prices are positive, this money block runs first. The magic block below then
      // overwrites the shown price and price type, and turns the order button on whatever money is
      // held.
      if (prices.ContainsKey("money") && (int)prices["money"] > 0) {
        price.number = (int)prices["money"];
        priceTypeSelector.selectedKey = "money";
        orderButtonSelector.selectedKey = "order";
        // A money price enables ordering only when the user's current money covers one unit; for
        // example, a price of 300 with 250 money leaves the button off.
        orderButton.interactable = (int)prices["money"] <= Container.Get<UserService>().resource.money;
      }
      if (prices.ContainsKey("magic") && (int)prices["magic"] > 0) {
        price.number = (int)prices["magic"];
        priceTypeSelector.selectedKey = "magic";
        orderButtonSelector.selectedKey = "order";
        orderButton.interactable = true;
      }
      // The quantity never exceeds stock. With available_count 3 and a previous quantity of 5 it
      // becomes 3; with stock 0 it becomes 0, which SetSoldOutIfNoStock treats as sold out.
      quantity.number = Math.Min((int)item["available_count"], quantity.number);

      minusButton.interactable = quantity.number > 1;
      plusButton.interactable = quantity.number < (int)item["available_count"];

      SetSoldOutIfNoStock();

      _item = item;
    }

    void SetSoldOutIfNoStock() {
      // Zero or less means no stock was left after the clamp in SetItem.
      if (quantity.number > 0) {
        return;
      }

      // Every UIColorMatrix under this entry, including its own, is greyed so the whole row looks
      // disabled.
      var colorMatrixes = gameObject.GetComponentsInChildren<UIColorMatrix>();
      foreach (var colorMatrix in colorMatrixes) {
        colorMatrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
      }

      orderButton.interactable = false;
      soldOut.SetActive(true);
    }
  }
}
