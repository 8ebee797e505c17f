/*
 * Shows one row of an exchange shop: name, icon, category, unit price, and a quantity the player
 * can step between 1 and the item's available count. SetItem fills the row from a JSON item and
 * the player's event points, then stores the item. The plus, minus and order handlers wired in
 * Start read that stored item, so SetItem must run before any button press. Ordering raises
 * OrderEvent with the stored item and the chosen quantity.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.Event16102801
{
  public class Event16102801ShopItem : MonoBehaviour
  {
    /// <summary>
    /// Key into the item's price dictionary; it is set through setPriceType, which SetItem calls
    /// first.
    /// </summary>
    private string price_type = string.Empty;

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
    /// Stored by SetItem and read by every click handler; it stays null until SetItem has run.
    /// </summary>
    private JsonDictionary _item;
    public event Action<JsonDictionary, int> OrderEvent;

    /// <summary>
    /// 交換アイテムに必要なポイントを設定する
    /// </summary>
    /// <param name="_type"></param>
    public void setPriceType(string _type)
    {
      price_type = _type;
    }

    void Start()
    {
      // Listeners are added once per component; SetItem can be called again to refill the row
      // without rewiring them.
      minusButton.onClick.AddListener(OnClickMinus);
      plusButton.onClick.AddListener(OnClickPlus);
      orderButton.onClick.AddListener(OnClickOrder);
    }

    void OnClickMinus()
    {
      // Both button states are recomputed after each step, so minus disables at 1 and plus at
      // available_count, which keeps the quantity in that range.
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
      if (OrderEvent != null)
      {
        OrderEvent(_item, quantity.number);
      }
    }

    public void SetItem(JsonDictionary item, int eventPoint, string _price_type)
    {
      setPriceType(_price_type);
      goodsName.text = (string)item["name"];
      goodsIconLoader.Load(ImageHelper.GetItemShopIconPath((int)item["image_id"]));

      var priceDictionary = (JsonDictionary)item["price"];

      // Price and the order button change only when the price dictionary has a positive entry for
      // the current price type; otherwise both keep their previous state. The button is enabled
      // when the unit price fits in eventPoint, so a price of 30 with 25 points disables it.
      if (priceDictionary.ContainsKey(price_type) && (int)priceDictionary[price_type] > 0)
      {
        price.number = (int)priceDictionary[price_type];
        orderButton.interactable = (int)priceDictionary[price_type] <= eventPoint;
      }
      categorySelector.selectedKey = (string)item["type"];
      // Clamps the shown quantity to stock: stock 3 with quantity 5 gives 3, and stock 0 gives 0,
      // which SetSoldOutIfNoStock then treats as sold out.
      quantity.number = Math.Min((int)item["available_count"], quantity.number);

      minusButton.interactable = quantity.number > 1;
      plusButton.interactable = quantity.number < (int)item["available_count"];
      SetSoldOutIfNoStock();
      // Stored last; the plus and minus handlers read available_count from it.
      _item = item;
    }

    /// <summary>
    /// At quantity 0 this greys every UIColorMatrix under this object, disables ordering and shows
    /// the sold-out marker; nothing here undoes that when a later item has stock.
    /// </summary>
    void SetSoldOutIfNoStock()
    {
      if (quantity.number > 0) return;

      foreach (var child in gameObject.GetComponentsInChildren<UIColorMatrix>())
      {
        child.colorMatrix = ColorMatrix.Grayscale(.7f);
      }

      orderButton.interactable = false;
      soldOut.SetActive(true);
    }
  }
}
