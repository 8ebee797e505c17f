/*
 * Scene fields for the ShootingFalseAction popup: caption and body name texts, numeric quantity,
 * category, icon and two buttons.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class ShootingFalseView : Brirezo.Core.View
  {
    public Text captionItemName;
    public Button cancelButton;
    public Button confirmButton;

    public Text itemName;
    public Components.UI.NumericText quantity;
    public Components.UI.ImageSelector category;
    public Helpers.ImageLazyLoader itemIcon;
  }
}
