/*
 * Shows the confirm popup for buying a shop item with battle coins. On load it fills in the name,
 * quantity, category, icon and description, and the total price, which is the unit battle_coin
 * price times the quantity. Each frame, UpdateCoin compares that total with the user's current
 * battle coins to switch between the purchase and not-enough panels and to enable the order
 * button. Confirming removes the popup and then raises ConfirmedEvent with the item and quantity.
 */
using System;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.DI;
using System.Collections;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine.UI;
using UniRx;
using Brirezo.Services;

namespace Brirezo.Views {
  public class LargeBossShopOrderBattleCoinConfirmAction : Brirezo.Core.Action<LargeBossShopOrderBattleCoinConfirmView> {
    public class Args : ActionArgs {
      public JsonDictionary item;
      public int quantity;

      public Args(JsonDictionary item, int quantity) {
        this.item = item;
        this.quantity = quantity;
      }
    }

    public event System.Action<JsonDictionary, int> ConfirmedEvent;

    Args _args;
    int _priceCoin;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
      _args = eventData.args as Args;

      view.itemName.text = (string)_args.item["name"];
      view.quantity.number = _args.quantity;
      view.category.selectedKey = (string)_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));
      view.description.text = (string)_args.item["description"];
      view.price.number = (int)_args.item["price"]["battle_coin"] * _args.quantity;
      // Kept for UpdateCoin; for example, 50 coins times quantity 4 gives 200.
      _priceCoin = (int)_args.item["price"]["battle_coin"] * _args.quantity;
      view.poor_price.number = _priceCoin;

      view.orderButton.onClick.AddListener(OnConfirmed);
      view.cancelButton.onClick.AddListener(RemoveSelf);
      yield break;
    }

    void OnConfirmed() {
      // The popup is removed before listeners run.
      RemoveSelf(null);
      if (ConfirmedEvent != null) {
        ConfirmedEvent (_args.item, _args.quantity);
      }
    }

    void Update() {
      UpdateCoin();
    }

    void UpdateCoin() {
      // Rechecked every frame so the button follows coin changes while the popup is open. With 200
      // needed and 150 held, the poor panel shows 200 against 150 and ordering is off.
      var purchaseEnable = _priceCoin <= (int)engine.user.resource.battleCoin;

      view.poor_currentPrice.number = (int)engine.user.resource.battleCoin;
      view.poor.SetActive(!purchaseEnable);
      view.purchase.SetActive(purchaseEnable);

      view.orderButton.interactable = purchaseEnable;
    }

    void OnViewAdd() {
    }

    void OnViewRemove() {
    }
  }
}
