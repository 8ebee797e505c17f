/*
 * Scene fields for a Valentine popup that shows one item: header, lazily loaded icon, category
 * selector, name, quantity text and confirm button.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineFirstGetCacaoView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
    public Brirezo.Helpers.ImageLazyLoader icon;
    public Brirezo.Components.UI.ImageSelector category;
    public UnityEngine.UI.Text itemName;
    public UnityEngine.UI.Text quentity;
    public UnityEngine.UI.Button confirmButton;
  }
}
