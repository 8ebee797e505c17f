/*
 * Holds the header, title and icon selectors, item name text and confirm button for the Apple
 * purchase result popup.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class AppleShopResultView : Brirezo.Core.View
  {
    public PopupHeader header;
    public ImageSelector title;
    public ImageSelector itemIcon;
    public Text itemName;
    public Button confirmButton;
  }
}
