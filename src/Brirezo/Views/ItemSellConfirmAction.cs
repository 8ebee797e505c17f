/*
 * Sell confirmation popup showing the price and quantity, with a caution block shown when
 * Args.alert is true. Confirming closes it, broadcasts "OnItemSelled" through the dispatcher, and
 * then raises ConfirmedEvent.
 */
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using Brirezo.Core;

  public class ItemSellConfirmAction : Core.Action<ItemSellConfirmView>
  {
    public class Args : Core.ActionArgs
    {
      public int price = 0;
      public int quantity = 0;
      /// <summary>
      /// Defaults to false, so callers that omit it get no caution block.
      /// </summary>
      public bool alert = false;

      public Args(int price, int quantity, bool alert = false)
      {
        this.price = price;
        this.quantity = quantity;
        this.alert = alert;
      }
    }

    public event System.Action ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      var args = eventData.args as Args;

      view.price.number = args.price;
      view.quantity.number = args.quantity;
      view.caution.SetActive(args.alert);

      view.closeButton.onClick.AddListener(RemoveSelf);
      view.sellButton.onClick.AddListener(OnClickSell);
      yield break;
    }

    private void OnClickSell()
    {
      RemoveSelf();

      // The broadcast goes out before ConfirmedEvent, so dispatcher listeners hear of the sale
      // first.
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
