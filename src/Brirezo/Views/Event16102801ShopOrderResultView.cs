/*
 * Holds the widgets for the shop result popup, including the caution object that
 * Event16102801ShopOrderResultAction shows only for one item type.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801ShopOrderResultView : Brirezo.Core.View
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
