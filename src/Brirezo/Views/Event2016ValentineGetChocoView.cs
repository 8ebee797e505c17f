/*
 * Scene fields for a Valentine popup: item icon, caution text, confirm button.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineGetChocoView : Brirezo.Core.View
  {
    public Brirezo.Helpers.ImageLazyLoader icon;
    public UnityEngine.UI.Text caution;
    public UnityEngine.UI.Button confirmButton;
  }
}
