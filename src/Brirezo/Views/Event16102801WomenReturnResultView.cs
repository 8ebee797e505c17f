/*
 * Holds the header, the used item and stone lines, and the close button for the rest-skip result
 * popup.
 */
using Brirezo.Components;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnResultView : Brirezo.Core.View
  {
    public PopupHeader header;
    public Text itemName;
    public Text stoneName;
    public Button button;
  }
}
