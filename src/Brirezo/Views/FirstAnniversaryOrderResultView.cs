/*
 * Scene fields for the purchase result popup: header, lazily loaded icon, type selector, name and
 * confirm button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class FirstAnniversaryOrderResultView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public ImageSelector typeIcon;
    public Text itemName;
    public Button confirmButton;
  }
}
