/*
 * Shows one shop entry with name, icon, category, unit price and a quantity stepper, and passes
 * the item data and chosen quantity to whoever subscribed to OrderEvent. SetItem must run before
 * the stepper buttons are used, because the click handlers read the available count from the item
 * that SetItem stores. The stepper keeps the quantity between 1 and the available count by
 * switching button interactability on and off, not by clamping the number itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using System;

namespace Brirezo.View.Event17113001
{
  public class Event17113001ShopItem : MonoBehaviour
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
    private JsonDictionary _item;
    /// <summary>
    /// Private delegate behind OrderEvent; it stays null until a handler is added, which is why
    /// OnClickOrder checks for null.
    /// </summary>
    private Action<JsonDictionary, int> orderHandler;

    private string price_type = string.Empty;

    public event Action<JsonDictionary, int> OrderEvent {
      add {
        this.orderHandler += value;
      }
      remove {
        this.orderHandler -= value;
      }
    }

    public void setPriceType(string _type){
      this.price_type = _type;
    }

    void Start()
    {
      minusButton.onClick.AddListener(OnClickMinus);
      plusButton.onClick.AddListener(OnClickPlus);
      orderButton.onClick.AddListener(OnClickOrder);
    }

    void OnClickMinus()
    {
      // Only the interactable flags bound the count. With available_count 3, pressing plus from 2
      // gives 3 and disables plus; pressing minus back down to 1 disables minus.
      quantity.number--;
      minusButton.interactable = (quantity.number > 1);
      plusButton.interactable = (quantity.number < (int)_item["available_count"]);
    }

    void OnClickPlus()
    {
      quantity.number++;
      minusButton.interactable = (quantity.number > 1);
      plusButton.interactable = (quantity.number < (int)_item["available_count"]);
    }

    void OnClickOrder()
    {
      if (orderHandler != null) orderHandler(_item, quantity.number);
    }

    /// <summary>
    /// The price display follows the given price key first, then a positive magic price overrides
    /// it, so an item carrying both shows the magic cost and checks it against stone_num. Example:
    /// a price-type cost of 100 with eventPoint 80 leaves the order button disabled.
    /// </summary>
    public void SetItem(JsonDictionary item, int eventPoint, int stone_num, string _price_type)
    {
      setPriceType(_price_type);
      goodsName.text = (string)item["name"];
      goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));
      var price = (JsonDictionary)item["price"];
      if (price.ContainsKey(price_type) && (int)price[price_type] > 0)
      {
        this.price.number = (int)price[price_type];
        orderButton.interactable = ((int)price[price_type] <= eventPoint);
        priceTypeSelector.gameObject.SetActive(false);
      }
      if (price.ContainsKey("magic") && (int)price["magic"] > 0)
      {
        this.price.number = (int)price["magic"];
        orderButton.interactable = ((int)price["magic"] <= stone_num);
        priceTypeSelector.selectedKey = "magic";
        priceTypeIcon.gameObject.SetActive(false);
      }
      this.categorySelector.selectedKey = (string)item["type"];
      // Clamps the prefab's current quantity to the stock. A default of 1 with available_count 0
      // becomes 0, which SetSoldOutIfNoStock then treats as sold out.
      this.quantity.number = Math.Min((int)item["available_count"], this.quantity.number);
      minusButton.interactable = (quantity.number > 1);
      plusButton.interactable = (quantity.number < (int)item["available_count"]);

      SetSoldOutIfNoStock();

      // Stored last, so the stepper handlers see the item only after the view is fully set up.
      this._item = item;
    }

    private void SetSoldOutIfNoStock() {
      if (quantity.number > 0) {
        return;
      }

      // Greys every child that has a colour matrix and forces the order button off, overriding the
      // affordability check made earlier in SetItem.
      foreach (var uiColorMatrix in gameObject.GetComponentsInChildren<UIColorMatrix>()) {
        uiColorMatrix.colorMatrix = ColorMatrix.Grayscale(0.7f);
      }

      orderButton.interactable = false;
      soldOut.SetActive(true);
    }
  }
}
