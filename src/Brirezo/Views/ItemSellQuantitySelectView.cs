/*
 * Fields for the quantity picker: buttons, unit price and total texts, and the NumericUpDown
 * stepper whose min and max the action sets.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Components.UI;
  using Brirezo.Core;

  public class ItemSellQuantitySelectView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button sellButton = null;
    public NumericText unitPrice = null;
    public NumericText price = null;
    public NumericUpDown quantity = null;
  }
}
