/*
 * Trade screen that lists entries paid for with mochi or tickets and runs the order flow. On load
 * it fetches the lineup and the user's mochi and ticket counts, then creates a TradeItem row for
 * each entry that passes the Everyone id check and subscribes to the row's OrderEvent. An order
 * opens the confirm popup, whose ConfirmedEvent sends the Trade RPC with the total price. The
 * reply opens the result popup and reloads the lineup through StartItemShopGetLineup and
 * OnGetLineup, which destroy the old rows and build new ones. The top, back and close buttons all
 * move back to Event2016NewYearAction.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Or.DI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using Brirezo.Commands;
using System.Collections.Generic;
using Brirezo.Views.Event2016NewYear;
using UniLinq;
using Brirezo.Exclusion;

namespace Brirezo.Views
{
  public class Event2016NewYearTradeAction : Brirezo.Core.Action<Event2016NewYearTradeView>
  {
    /// <summary>
    /// Counts from the last server reply; they go to the confirm popup as the holdings to check
    /// against.
    /// </summary>
    private int m_mochiCount;
    private int m_ticketCount;
    /// <summary>
    /// Rows built from the lineup; each reload destroys them.
    /// </summary>
    private List<GameObject> m_tradeItems = new List<GameObject>();

    public Event2016NewYearTradeAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Event16010101.GetTradeLineup(), response);
      if(response.result.dictionary.ContainsKey("mochi_quantity"))
      {
        m_mochiCount = (int)response.result.dictionary["mochi_quantity"];
      }
      if (response.result.dictionary.ContainsKey("ticket_quantity"))
      {
        m_ticketCount = (int)response.result.dictionary["ticket_quantity"];
      }
      if (response.result.dictionary.ContainsKey("lineup"))
      {
        Or.Serialization.JsonCollection items = (Or.Serialization.JsonCollection)response.result.dictionary["lineup"];
        foreach (var item in items)
        { 
          var dic = (Or.Serialization.JsonDictionary)item;
          // Entries whose item_shop_id fails CheckEveryoneId are skipped entirely.
          if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) { continue; }

          var tradeItem = GameObject.Instantiate(view.tradeItem);
          // Each row gets the mochi and ticket quantities read straight from the response.
          tradeItem.GetComponent<TradeItem>().SetItem((Or.Serialization.JsonDictionary)item, (int)response.result.dictionary["mochi_quantity"], (int)response.result.dictionary["ticket_quantity"] );
          tradeItem.GetComponent<TradeItem>().OrderEvent += OnOrder;
          // Passing false keeps the prefab's local layout instead of its world position under the
          // items container.
          tradeItem.transform.SetParent(view.items.transform, false);

          m_tradeItems.Add(tradeItem);
        }
      }
      view.mochiCount.text = m_mochiCount.ToString();
      view.ticketCount.text = m_ticketCount.ToString();
      
      //ボタン登録
      view.topButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<Event2016NewYearAction>());
      view.header.backButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<Event2016NewYearAction>());
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<Event2016NewYearAction>());

    }
    
    private void StartItemShopGetLineup()
    {
      // OnGetLineup closes the loading overlay when it finishes.
      Container.Get<ModalService>().OpenLoading();
      engine.rpc.Call(Event16010101.GetTradeLineup(), OnGetLineup);
    }

    private void OnGetLineup(Or.Serialization.JsonObject result)
    {
      if (result.dictionary.ContainsKey("mochi_quantity"))
      {
        m_mochiCount = (int)result.dictionary["mochi_quantity"];
      }
      if (result.dictionary.ContainsKey("ticket_quantity"))
      {
        m_ticketCount = (int)result.dictionary["ticket_quantity"];
      }

      // Scrolls back to the top before the rows are replaced.
      view.scrollRect.ResetPosition();
      m_tradeItems.ForEach(Destroy);
      if (result.dictionary.ContainsKey("lineup"))
      { 
        var items = (Or.Serialization.JsonCollection)result.dictionary["lineup"];
        foreach (var item in items)
        {
          var dic = (Or.Serialization.JsonDictionary)item;
          if (!Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)dic["item_shop_id"])) { continue; }

          var tradeItem = GameObject.Instantiate(view.tradeItem);
          tradeItem.GetComponent<TradeItem>().SetItem((Or.Serialization.JsonDictionary)item, (int)result.dictionary["mochi_quantity"], (int)result.dictionary["ticket_quantity"] );
          tradeItem.GetComponent<TradeItem>().OrderEvent += OnOrder;
          tradeItem.transform.SetParent(view.items.transform, false);

          m_tradeItems.Add(tradeItem);
        }
      }

      view.mochiCount.text = m_mochiCount.ToString();
      view.ticketCount.text = m_ticketCount.ToString();

      Container.Get<ModalService>().CloseLoading();
    }

    private void OnOrder(Or.Serialization.JsonDictionary item, int quantity)
    {
      Container.Get<ModalService>().OpenLoading();
      OnOrderItem(item, quantity);
    }
    
    private void OnOrderItem(Or.Serialization.JsonDictionary item, int quantity)
    {
      Event2016NewYearTradeOrderConfirmAction.Args args = new Event2016NewYearTradeOrderConfirmAction.Args(item, quantity, m_mochiCount, m_ticketCount);
      // ConfirmedEvent is subscribed in the popup's callback, once the action exists in the
      // dispatcher.
      dispatcher.AddPopupAction<Event2016NewYearTradeOrderConfirmAction>(args,
        _ => dispatcher.GetAction<Event2016NewYearTradeOrderConfirmAction>().ConfirmedEvent += OnOrderConfirmed);
      Container.Get<ModalService>().CloseLoading();
    }

    private void OnOrderConfirmed(Or.Serialization.JsonDictionary item, int quantity)
    {
      Or.Serialization.JsonDictionary priceDic = new Or.Serialization.JsonDictionary(null);
      var priceType = item["price"].dictionary.Keys.First();
      // The server gets the total, not the unit price: {"mochi": 5} with quantity 3 sends
      // {"mochi": 15}.
      priceDic.AddObject(priceType, (int)item["price"][priceType] * quantity);
      engine.rpc.Call(Event16010101.Trade((int)item["item_shop_id"], quantity, priceDic), result => OnBought(item, quantity, result));
    }
    
    /// <summary>
    /// The result is not inspected; the result popup opens and the lineup reloads to refresh the
    /// counts.
    /// </summary>
    private void OnBought(Or.Serialization.JsonDictionary item, int quantity, Or.Serialization.JsonObject result)
    {
      Event2016NewYearTradeOrderResultAction.Args args = new Event2016NewYearTradeOrderResultAction.Args(item, quantity);
      dispatcher.AddPopupAction<Event2016NewYearTradeOrderResultAction>(args);
      StartItemShopGetLineup();
    }

    private void OnViewAdd()
    {

    }

    private void OnViewRemove()
    {

    }
  }
}
