/*
 * Scene fields for a Valentine how-to popup: header and lazily loaded image.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineHowToView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
    public Brirezo.Helpers.ImageLazyLoader image;
  }
}
