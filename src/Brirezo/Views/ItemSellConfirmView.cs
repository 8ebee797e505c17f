/*
 * Fields for the sell confirmation: buttons, numeric price and quantity texts, and the caution
 * object toggled by the alert flag.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Components.UI;
  using Brirezo.Core;

  public class ItemSellConfirmView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button sellButton = null;
    public NumericText price = null;
    public NumericText quantity = null;
    public GameObject caution = null;
  }
}
