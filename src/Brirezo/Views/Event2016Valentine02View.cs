/*
 * Scene fields for a Valentine screen: LWF player, message text and close button.
 */
namespace Brirezo.Views
{
  public class Event2016Valentine02View : Brirezo.Core.View
  {
    public Or.UI.LWFPlayer lwfPlayer;
    public UnityEngine.GameObject message;
    public UnityEngine.UI.Text messageText;
    public UnityEngine.UI.Button closeButton;
  }
}
