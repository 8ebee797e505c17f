/*
 * Lets the player pick how many of one item to sell, reading "price" and "quantity" from the item
 * dictionary in Args. The stepper runs from 1 to the held quantity and starts at the maximum, and
 * the total follows it. Selling opens ItemSellQuantityConfirmAction. Confirming there reports the
 * chosen quantity through ConfirmedEvent and closes this popup.
 */
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using Or.Serialization;
  using Brirezo.Core;

  public class ItemSellQuantitySelectAction : Core.Action<ItemSellQuantitySelectView>
  {
    private Args _args = null;

    public class Args : Core.ActionArgs
    {
      public JsonDictionary item = null;
      public Args(JsonDictionary item)
      {
        this.item = item;
      }
    }

    public event System.Action<int> ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.unitPrice.number = (int)_args.item["price"];
      // Example: a price of 50 and a quantity of 4 give a starting total of 200, matching the
      // stepper set to its maximum of 4 below.
      view.price.number = (int)_args.item["price"] * (int)_args.item["quantity"];
      view.quantity.min = 1;
      view.quantity.max = (int)_args.item["quantity"];
      view.quantity.number = view.quantity.max;
      view.quantity.onChange.AddListener(OnChangeQuantity);

      view.closeButton.onClick.AddListener(RemoveSelf);
      view.sellButton.onClick.AddListener(OnClickSell);
      yield break;
    }

    private void OnChangeQuantity(int quantity)
    {
      // Recomputed from the displayed unit price. Stepping from 4 down to 3 at 50 each shows 150.
      view.price.number = view.unitPrice.number * quantity;
    }

    private void OnClickSell()
    {
      var quantity = view.quantity.number;
      // The total is computed again from the item data rather than read from the price text.
      var price = ((int)_args.item["price"]) * quantity;

      var args = new ItemSellQuantityConfirmAction.Args(price, quantity);

      dispatcher.AddPopupAction<ItemSellQuantityConfirmAction>(args, _ =>
      {
        dispatcher.GetAction<ItemSellQuantityConfirmAction>().ConfirmedEvent += OnConfirmed;
      });
    }

    private void OnConfirmed()
    {
      // Reports the stepper's value first and then closes this popup.
      ConfirmedEvent(view.quantity.number);
      RemoveSelf();
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }
  }
}
