/*
 * Alert popup fields: a header whose close button is wired, plus cancel and sell buttons.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Components;
  using Brirezo.Core;

  public class ItemSellAlertView : Brirezo.Core.View
  {
    public PopupHeader header = null;
    public Button cancelButton = null;
    public Button sellButton = null;
  }
}
