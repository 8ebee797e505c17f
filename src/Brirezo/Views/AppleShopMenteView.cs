/*
 * Holds the header for the Apple shop maintenance popup.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class AppleShopMenteView : Brirezo.Core.View
  {
    public PopupHeader header;
  }
}
