/*
 * Holds the inspector-assigned controls of the purchase confirmation popup: item details,
 * quantity, price with its type icon, an alert text, and cancel and order buttons; it has no logic
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class Event17111701ShopOrderEventPointConfirmView : Brirezo.Core.View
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
    public Text alert_text;
    public GameObject priceTypeSelector;
    public ImageLazyLoader priceTypeIcon;
  }
}
