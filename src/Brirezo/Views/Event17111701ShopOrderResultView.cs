/*
 * Holds the result popup's controls: item name, quantity, category, icon, a caution object toggled
 * by item type, and two buttons that both close it.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class Event17111701ShopOrderResultView : Brirezo.Core.View
  {
    public Button cancelButton;
    public Button confirmButton;
    public Text itemName;
    public NumericText quantity;
    public ImageSelector category;
    public ImageLazyLoader itemIcon;
    public GameObject caution;
  }
}
