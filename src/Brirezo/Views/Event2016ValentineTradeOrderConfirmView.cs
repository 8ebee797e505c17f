/*
 * Scene fields for a Valentine trade confirmation popup: header, item name, category, icon,
 * description, order button and purchase item text.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineTradeOrderConfirmView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
    public UnityEngine.UI.Text itemName;
    public Brirezo.Components.UI.ImageSelector category;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public UnityEngine.UI.Text description;
    public UnityEngine.UI.Button orderButton;
    public UnityEngine.UI.Text purchaseItem;
  }
}
