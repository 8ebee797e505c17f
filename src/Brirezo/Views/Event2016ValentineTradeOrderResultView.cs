/*
 * Scene fields for a Valentine trade result popup: confirm button, item name, caution object,
 * numeric quantity, category selector, item icon and header.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineTradeOrderResultView : Brirezo.Core.View
  {
    public UnityEngine.UI.Button confirmButton;
    public UnityEngine.UI.Text itemName;
    public UnityEngine.GameObject caution;
    public Brirezo.Components.UI.NumericText quantity;
    public Brirezo.Components.UI.ImageSelector category;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public Brirezo.Components.PopupHeader header;
  }
}
