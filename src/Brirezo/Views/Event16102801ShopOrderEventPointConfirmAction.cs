/*
 * Runs the confirmation popup for exchanging an item for event points. On load it fills the view
 * from the Args item and quantity and computes the total cost. Each frame it compares that cost
 * with the player's points and switches between the purchase and shortfall layouts. Confirming
 * closes the popup and then raises ConfirmedEvent with the item and quantity.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801ShopOrderEventPointConfirmAction : Brirezo.Core.Action<Event16102801ShopOrderEventPointConfirmView>
  {
    // 価格
    private const string PRICE_TYPE = "40061002";

    public class Args : ActionArgs
    {
      public JsonDictionary item;
      public int quantity;
      public int eventPoint;
      public Args(JsonDictionary item, int quantity, int eventPoint)
      {
        this.item = item;
        this.quantity = quantity;
        this.eventPoint = eventPoint;
      }
    }

    private Args _args;
    private int _price;

    public event System.Action<JsonDictionary, int> ConfirmedEvent;

    protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;
      view.itemName.text = (string)_args.item["name"];
      view.quantity.number = _args.quantity;
      view.category.selectedKey = (string)_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
      view.description.text = (string)_args.item["description"];
      view.price.number = (int)_args.item["price"][PRICE_TYPE] * _args.quantity;
      // The total cost is the unit price under PRICE_TYPE times the quantity, for example 40 × 3 =
      // 120. It is kept for the per-frame check in UpdatePrice.
      _price = (int)_args.item["price"][PRICE_TYPE] * _args.quantity;
      view.poor_price.number = _price;

      view.orderButton.onClick.AddListener(OnConfirmed);
      view.cancelButton.onClick.AddListener(RemoveSelf);
      yield break;
    }

    /// <summary>
    /// Removal is requested before ConfirmedEvent fires, so handlers run after the popup has asked
    /// to close.
    /// </summary>
    private void OnConfirmed()
    {
      RemoveSelf(null);
      if (ConfirmedEvent != null)
      {
        ConfirmedEvent(this._args.item, this._args.quantity);
      }
    }

    void Update()
    {
      UpdatePrice();
    }

    /// <summary>
    /// When the total exceeds the points, for example 120 against 100, the shortfall layout shows
    /// and ordering is disabled; equal amounts count as affordable.
    /// </summary>
    void UpdatePrice()
    {
      var isHaveEnough = _price > _args.eventPoint;
      view.poor_currentPrice.number = _args.eventPoint;
      view.poor.SetActive(isHaveEnough);
      view.purchase.SetActive(!isHaveEnough);
      view.orderButton.interactable = !isHaveEnough;
    }

    void OnViewAdd()
    {
    }

    void OnViewRemove()
    {
    }
  }
}
