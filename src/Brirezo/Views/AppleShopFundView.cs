/*
 * Holds the header and the text field for the fund legal text popup.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class AppleShopFundView : Brirezo.Core.View
  {
    public PopupHeader header;
    public Text text;
  }
}
