/*
 * Confirmation popup for trading a chosen quantity of one entry. It shows the entry, computes the
 * total as unit price times quantity, and disables the order button when the entry has no price
 * currency or the holdings passed in Args are too low. Confirming closes the popup and raises
 * ConfirmedEvent with the item and quantity, which the trade screen turns into the Trade RPC.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using UnityEngine.SceneManagement;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Exclusion;
using UniLinq;

namespace Brirezo.Views
{
  public class Event2016NewYearTradeOrderConfirmAction : Brirezo.Core.Action<Event2016NewYearTradeOrderConfirmView>
  {
    public class Args : Brirezo.Core.ActionArgs
    {
      public int mochiCount;
      public int ticketCount;
      public Or.Serialization.JsonDictionary item;
      public int quantity;

      public Args(Or.Serialization.JsonDictionary item, int quantity, int mochiCount, int ticketCount)
      {
        this.item = item;
        this.quantity = quantity;
        this.mochiCount = mochiCount;
        this.ticketCount = ticketCount;
      }
    }

    private Args m_args;
    /// <summary>
    /// Total cost for the chosen quantity.
    /// </summary>
    private int m_priceItem;

    public event System.Action<Or.Serialization.JsonDictionary, int> ConfirmedEvent;

    public Event2016NewYearTradeOrderConfirmAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {

      m_args = eventData.args as Args;

      view.itemName.text = m_args.item["name"];
      view.quantity.number = m_args.quantity;
      view.category.selectedKey = m_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath(((int)m_args.item["image_id"])));
      view.description.text = m_args.item["description"];

      string priceType = m_args.item["price"].dictionary.Keys.First();
      // For example, {"ticket": 2} with quantity 4 gives a total of 8.
      m_priceItem = (int)m_args.item["price"][priceType] * m_args.quantity;
      view.purchase_item.number = m_priceItem;
      
      view.poor.SetActive(false);
      // price_item_type chooses which holding to compare: 1 for mochi, 2 for tickets. Any other
      // positive type passes the check.
      if (m_args.item.ContainsKey("price_item_type") && (int)m_args.item["price_item_type"] > 0)
      {
        view.icon.selectedKey = m_args.item["price_item_type"].ToString();

        //足りないときは表示
        if ((int)m_args.item["price_item_type"] == 1 && m_args.mochiCount < m_priceItem)
        {
          view.poor.GetComponent<UnityEngine.UI.Text>().text = (string)m_args.item["price_item_name"] + "が足りません";
          view.poor.SetActive(true);
          view.orderButton.interactable = false;
        }
        else if ((int)m_args.item["price_item_type"] == 2 && m_args.ticketCount < m_priceItem)
        {
          view.poor.GetComponent<UnityEngine.UI.Text>().text = (string)m_args.item["price_item_name"] + "が足りません";
          view.poor.SetActive(true);
          view.orderButton.interactable = false;
        }
        else
        {
          view.orderButton.interactable = true;
        }
      }
      else
      {
        // Without a positive price_item_type, the order cannot be placed.
        view.orderButton.interactable = false;
      }

      //ボタン登録
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
      view.orderButton.OnClickAsObservable().Subscribe(_ => OnConfirmed());
      yield break;

    }

    private void OnConfirmed()
    {
      // The popup is removed before the event fires; m_args can still be read on this instance.
      RemoveSelf();
      if (ConfirmedEvent != null)
      {
        ConfirmedEvent(m_args.item, m_args.quantity);
      }
    }

    private void OnViewAdd()
    {

    }

    private void OnViewRemove()
    {

    }
  }
}
