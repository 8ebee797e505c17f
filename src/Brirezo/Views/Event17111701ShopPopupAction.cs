/*
 * Runs the event shop popup: it fetches the lineup over RPC, creates one item prefab for each
 * entry that passes the exclusion check and subscribes to its order event. An order opens a
 * confirmation popup; confirming sends a Buy RPC with the total cost, after which a result popup
 * opens and the lineup is fetched again, destroying and rebuilding the item objects. The cached
 * event point and magic counts are refreshed on every lineup fetch and are used both for item
 * affordability and in the confirmation. Closing reports whether anything was bought.
 */
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Exclusion;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Brirezo.Views
{


  public class Event17111701ShopPopupAction : Action<Event17111701ShopPopupView>
  {
    /// <summary>
    /// Price key handed to every item; ordering and payment check it before magic.
    /// </summary>
    private const string PRICE_ITEM_ID = "40059001";

    public class Result : ActionResult
    {
      public bool isBought;
      /// <summary>
      /// On close this is filled with the event point count, not an item quantity.
      /// </summary>
      public int quantity;

      public Result(bool isBought, int quantity)
      {
        this.isBought = isBought;
        this.quantity = quantity;
      }
    }
    private int m_EventPoint;
    private int m_magic;
    private List<GameObject> _shopItems = new List<GameObject>();
    /// <summary>
    /// Set after any Buy response and never reset, so a single purchase marks the whole popup
    /// session as bought.
    /// </summary>
    private bool m_isBought = false;

    /// <summary>
    /// quantity here is the event point count from the lineup response; magic is reread from
    /// UserService at the same moment so both values stay in step.
    /// </summary>
    void eventPointSet(int quantity){
      m_EventPoint = quantity;
      m_magic = Container.Get<UserService>().resource.magic;
      view.eventPointCount.number = m_EventPoint;
    }

    #region View event listeners

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      var response = engine.rpc.ObtainResponse();
      // Waits for the lineup before building items, so eventPointSet has run before any SetItem
      // call reads m_EventPoint and m_magic.
      yield return engine.rpc.CallWait(Event17111701.GetLineup(), response);
      eventPointSet((int)response.result.dictionary["quantity"]);
      var magic = Container.Get<UserService>().resource.magic;

      JsonCollection items = (JsonCollection)response.result.dictionary["lineup"];
      foreach (JsonObject item in items) {
        var dic = (JsonDictionary)item;

        // Entries whose item_shop_id fails the exclusion check are skipped and get no prefab.
        if(Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]) == false){
          continue;
        }

        GameObject item_obj = GameObject.Instantiate(view.ShopItem);
        item_obj.GetComponent<View.Event17111701.Event17111701ShopItem>().SetItem((JsonDictionary)item, m_EventPoint,m_magic, PRICE_ITEM_ID);
        item_obj.GetComponent<View.Event17111701.Event17111701ShopItem>().OrderEvent += OnOrder;
        item_obj.transform.SetParent(view.items.transform, false);
        _shopItems.Add(item_obj);
      }

      view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());

      yield break;
    }
    /// <summary>
    /// Refresh path after a purchase; it uses a callback with a loading modal instead of the
    /// coroutine wait used on first load.
    /// </summary>
    private void StartItemShopGetLineup()
    {
      Container.Get<ModalService>().OpenLoading();
      engine.rpc.Call(Event17111701.GetLineup(), OnGetLineup);
    }
    
    void OnGetLineup(JsonObject result){
      Container.Get<ModalService>().CloseLoading();
      var magic = Container.Get<UserService>().resource.magic;
      view.scrollRect.ResetPosition();
      // Old item objects are destroyed before rebuilding, so their OrderEvent subscriptions go
      // with them.
      _shopItems.ForEach(GameObject.Destroy);

      JsonCollection items = (JsonCollection)result.dictionary["lineup"];
      eventPointSet((int)result.dictionary["quantity"]);

      foreach (JsonObject item in items) {
        var dic = (JsonDictionary)item;

        if(Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"]) == false){
          continue;
        }


        GameObject item_obj = Instantiate(view.ShopItem) as GameObject;
        item_obj.GetComponent<View.Event17111701.Event17111701ShopItem>().SetItem((JsonDictionary)item, m_EventPoint,m_magic, PRICE_ITEM_ID);
        item_obj.GetComponent<View.Event17111701.Event17111701ShopItem>().OrderEvent += OnOrder;
        item_obj.transform.SetParent(view.items.transform, false);
        _shopItems.Add(item_obj);
      }
    }

    /// <summary>
    /// When the price has PRICE_ITEM_ID, only that entry decides and it must be positive; magic is
    /// checked only when that key is absent. Both currencies lead to the same confirmation flow.
    /// </summary>
    void OnOrder(JsonDictionary item, int quantity){
      var price = (JsonDictionary)item["price"];
      if (price.ContainsKey(PRICE_ITEM_ID))
      {
        if ((int)price[PRICE_ITEM_ID] > 0){
          OnOrderEventPoint(item, quantity);
        }
      }
      else if (price.ContainsKey("magic") && (int)price["magic"] > 0)
      {
        OnOrderEventPoint(item, quantity);
      }
    }
    void OnOrderEventPoint(JsonDictionary item, int quantity){
      var args = new Event17111701ShopOrderEventPointConfirmAction.Args(item, quantity, m_EventPoint, m_magic);
      // The ConfirmedEvent handler is attached in onAddedAction so it is in place before the
      // confirm popup can fire it.
      dispatcher.AddPopupAction<Event17111701ShopOrderEventPointConfirmAction>(args, onAddedAction: (Action _) => {
        dispatcher.GetAction<Event17111701ShopOrderEventPointConfirmAction>().ConfirmedEvent += OnOrderConfirmed;
      });
    }

    /// <summary>
    /// Builds a one-entry price map with the total cost in the chosen currency, preferring
    /// PRICE_ITEM_ID over magic. Example: a unit price of 30 and quantity 4 sends 120.
    /// </summary>
    void OnOrderConfirmed(JsonDictionary item, int quantity)
    {
      JsonDictionary mapPrice = new JsonDictionary();
      string putItemId = string.Empty;

      var price = (JsonDictionary)item["price"];
      if (price.ContainsKey(PRICE_ITEM_ID) && (int)price[PRICE_ITEM_ID] > 0){
        putItemId = PRICE_ITEM_ID;
      } else if (price.ContainsKey("magic") && (int)price["magic"] > 0) {
        putItemId = "magic";
      }
      mapPrice.AddObject(putItemId, (int)item["price"][putItemId] * quantity);

      engine.rpc.Call(Event17111701.Buy((int)item["item_shop_id"], quantity, mapPrice), result => {
        OnBought(item, quantity, result);
      });
    }

    /// <summary>
    /// The RPC result is not inspected here; the result popup opens and the lineup refresh starts
    /// at once, so counts and stock update in the list.
    /// </summary>
    void OnBought(JsonDictionary item, int quantity, JsonObject result){
      var args = new Event17111701ShopOrderResultAction.Args(item, quantity);
      dispatcher.AddPopupAction<Event17111701ShopOrderResultAction>(args);
      StartItemShopGetLineup();
      m_isBought = true;
    }

    /// <summary>
    /// Passes the bought flag and the current event point count back to the opener.
    /// </summary>
    void OnClickCloseButton()
    {
      dispatcher.BroadcastEvent("OnEvent17111701ShopPopupClose");
      RemoveSelf(new Result(m_isBought, m_EventPoint));
    }

    #endregion
  }
}
