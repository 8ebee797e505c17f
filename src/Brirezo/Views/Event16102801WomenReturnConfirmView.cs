/*
 * Holds the header, the item and stone cost lines, and the return and cancel buttons for the
 * rest-skip confirmation popup.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnConfirmView : Brirezo.Core.View
  {
    public PopupHeader header;
    public Text itemName;
    public Text stoneName;
    public Button returnButton;
    public Button cancelButton;
  }
}
