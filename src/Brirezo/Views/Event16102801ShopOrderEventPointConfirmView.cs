/*
 * Holds the widgets that Event16102801ShopOrderEventPointConfirmAction fills: the item details,
 * the purchase layout, and the shortfall layout with the total cost and current points.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801ShopOrderEventPointConfirmView : Brirezo.Core.View
  {
    public Button cancelButton;
    public Text itemName;
    public NumericText quantity;
    public ImageSelector category;
    public ImageLazyLoader itemIcon;
    public Text description;
    public Button orderButton;
    public NumericText price;
    public GameObject purchase;
    public GameObject poor;
    public NumericText poor_price;
    public NumericText poor_currentPrice;
  }
}
