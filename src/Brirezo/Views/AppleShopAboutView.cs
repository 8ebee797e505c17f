/*
 * Holds the header for the Apple shop about popup.
 */
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class AppleShopAboutView : Brirezo.Core.View
  {
    public PopupHeader header;
  }
}
