/*
 * Fields for the quantity sell confirmation: close and sell buttons, and numeric texts for price
 * and quantity.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Components.UI;
  using Brirezo.Core;

  public class ItemSellQuantityConfirmView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button sellButton = null;
    public NumericText price = null;
    public NumericText quantity = null;
  }
}
