/*
 * Runs the large-boss shop screen. On load it returns to the my-page screen unless the large-boss
 * feature is released, its event is open and the debut flag holds. Otherwise it fetches the lineup
 * over RPC and builds one LargeBossShopItem row per allowed entry. A row's order goes through a
 * money or magic confirm popup, whose ConfirmedEvent calls OnOrderConfirmed to send the buy
 * request. OnBought then shows the result popup, refetches the lineup and broadcasts that an item
 * was bought.
 */
using System;
using Brirezo.Core;
using Brirezo.Services;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Or.Serialization;
using Or.DI;
using Brirezo.Models;
using UnityEngine;
using Brirezo.Components.UI;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.View.LargeBossShop;
using Brirezo.Exclusion.Everyone;

namespace Brirezo.Views {
  public class LargeBossShopAction : Brirezo.Core.Action<LargeBossShopView> {
    private const int SHOP_ID = 1;
    private const int BATTLE_COIN_SHOP_ID = 11;

    /// <summary>
    /// The rows now on screen, kept so that OnGetLineup can destroy them before adding the
    /// refreshed lineup.
    /// </summary>
    private List<GameObject> _shopItems = new List<GameObject>();

    UserStatus m_status;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
      m_status = engine.user.status;
      // If any one of the three checks fails, the player is sent back to the my-page screen
      // without loading the lineup.
      if (!m_status.isLARGE_BOSS_RELEASE()) {
        dispatcher.MoveAction<MypageAction>();
        yield break;
      }
      if (m_status.isLARGE_BOSS_EVENT_OPEN() == false) {
        dispatcher.MoveAction<MypageAction>();
        yield break;
      }
      if (m_status.isLARGE_BOSS_DEBUT() == false) {
        dispatcher.MoveAction<MypageAction>();
        yield break;
      }

      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(LargeBossShop.GetLineup(), response);
      var items = (JsonCollection)response.result;
      foreach (JsonObject item in items) {
        var dic = (JsonDictionary)item;
        // Entries whose item_shop_id fails CheckEveryoneId get no row.
        if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) {continue;}

        var itemSelectObject = GameObject.Instantiate(view.ShopItem);
        itemSelectObject.GetComponent<LargeBossShopItem>().SetItem((JsonDictionary)item);
        itemSelectObject.GetComponent<LargeBossShopItem>().OrderEvent += OnOrder;
        // Passing false keeps the row's local layout values relative to the list instead of
        // keeping its world position.
        itemSelectObject.transform.SetParent(view.items.transform, false);
        _shopItems.Add(itemSelectObject);
      } 

      view.header.closeButton.onClick.AddListener(RemoveSelf);

    }

    void StartItemShopGetLineup() {
      // The loading modal opened here is closed in OnGetLineup when the response arrives.
      Container.Get<ModalService>().OpenLoading();
      engine.rpc.Call(LargeBossShop.GetLineup(), OnGetLineup);
    }

    void OnGetLineup(JsonObject result) {
      Container.Get<ModalService>().CloseLoading(false);
      view.scrollRect.ResetPosition();
      // Old rows are destroyed before new ones are built, so the shown stock and quantities come
      // from the new response.
      _shopItems.ForEach(Destroy);
      var items = (JsonCollection)result;
      foreach (JsonObject item in items) {
        var dic = (JsonDictionary)item;
        if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) {continue;}

        var itemSelectObject = GameObject.Instantiate(view.ShopItem);
        itemSelectObject.GetComponent<LargeBossShopItem>().SetItem((JsonDictionary)item);
        itemSelectObject.GetComponent<LargeBossShopItem>().OrderEvent += OnOrder;
        itemSelectObject.transform.SetParent(view.items.transform, false);
        _shopItems.Add(itemSelectObject);
      }
    }

    /// <summary>
    /// Blocks a second order while a confirm popup is being opened; OrderPopupFinish clears it and
    /// restores header input.
    /// </summary>
    bool m_isOrder;
    void OnOrder(JsonDictionary item, int quantity) {
      if (m_isOrder) {
        return;
      }

      m_isOrder = true;
      view.headerGroup.blocksRaycasts = false;

      // Picks the popup by which price is positive; the item passed in is the dictionary the row
      // stored in SetItem.
      var prices = (JsonDictionary)item["price"];
      if (prices.ContainsKey("money") && (int)prices["money"] > 0) {
        OnOrderMoney(item, quantity);
      } 
      if (prices.ContainsKey("magic") && (int)prices["magic"] > 0) {
        OnOrderMagic(item, quantity);
      }
    }

    void OnOrderMagic(JsonDictionary item, int quantity) {
      var args = new LargeBossShopOrderMagicConfirmAction.Args(item, quantity);
      dispatcher.AddPopupAction<LargeBossShopOrderMagicConfirmAction>(args,
        _ => {
          OrderPopupFinish();
          // The handler is attached inside the callback given to AddPopupAction, where the popup
          // action is fetched by its type.
          dispatcher.GetAction<LargeBossShopOrderMagicConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
        });
    }

    void OnOrderMoney(JsonDictionary item, int quantity) {
      var args = new LargeBossShopOrderMoneyConfirmAction.Args(item, quantity);
      dispatcher.AddPopupAction<LargeBossShopOrderMoneyConfirmAction>(args,
        _ => {
          OrderPopupFinish();
          dispatcher.GetAction<LargeBossShopOrderMoneyConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
        });
    }

    void OrderPopupFinish() {
      view.headerGroup.blocksRaycasts = true;
      m_isOrder = false;
    }

    void OnOrderConfirmed(JsonDictionary item, int quantity) {
      JsonDictionary prices = new JsonDictionary();
      JsonDictionary price = (JsonDictionary)item["price"];

      string priceType = string.Empty;

      // Either key may be missing. Money is checked second, so it wins when both
      // are positive.
      if (price.ContainsKey("magic") && (int)price["magic"] > 0) {
        priceType = "magic";
      }
      if (price.ContainsKey("money") && (int)price["money"] > 0) {
        priceType = "money";
      }

      // Sends the total, not the unit price: a money price of 200 with quantity 3 sends {"money":
      // 600}.
      prices.AddObject(priceType, (int)price[priceType] * quantity);

      engine.rpc.Call(LargeBossShop.Buy((int)item["item_shop_id"], quantity, prices), 
        (result) => OnBought(item, quantity, (JsonDictionary)result));
    }

    void OnBought(JsonDictionary item, int quantity, JsonDictionary result) {
      JsonDictionary prizeItem = null;
      if (result.ContainsKey("items")) {
        // Only the first granted entry is passed to the result popup; without an items key, the
        // popup gets null.
        prizeItem = (JsonDictionary)result["items"][0];
      }

      var args = new LargeBossShopOrderResultAction.Args(item, quantity, prizeItem);
      dispatcher.AddPopupAction<LargeBossShopOrderResultAction>(args);
      // Rebuilds the rows from a fresh lineup response after the purchase.
      StartItemShopGetLineup();
      dispatcher.BroadcastEvent("OnGlobalItemBought");
    }
  }
}
