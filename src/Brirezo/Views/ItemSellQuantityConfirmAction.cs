/*
 * Confirmation shown after a quantity is picked. It displays the price and quantity from Args. The
 * sell button closes it, broadcasts "OnItemSelled", and then raises ConfirmedEvent.
 */
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using UnityEngine;
  using Brirezo.Core;

  public class ItemSellQuantityConfirmAction : Core.Action<ItemSellQuantityConfirmView>
  {
    public class Args : Core.ActionArgs
    {
      /// <summary>
      /// ItemSellQuantitySelectAction passes the total for the chosen quantity here, not the unit
      /// price.
      /// </summary>
      public int price = 0;
      public int quantity = 0;

      public Args(int price, int quantity)
      {
        this.price = price;
        this.quantity = quantity;
      }
    }

    public event System.Action ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      var args = eventData.args as Args;

      view.price.number = args.price;
      view.quantity.number = args.quantity;

      view.closeButton.onClick.AddListener(RemoveSelf);
      view.sellButton.onClick.AddListener(OnClickSell);
      yield break;
    }

    private void OnClickSell()
    {
      RemoveSelf();

      dispatcher.BroadcastEvent("OnItemSelled");
      ConfirmedEvent();
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }
  }
}
