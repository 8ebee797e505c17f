/*
 * Scene fields read by FirstAnniversaryAction and its detail popup; items holds the slots that
 * lineup entries fill by index.
 */
namespace Brirezo.Views
{
  public class FirstAnniversaryView : Brirezo.Core.View
  {
    public UnityEngine.UI.Button popularityButton;
    public UnityEngine.UI.Button questButton;
    public UnityEngine.UI.Button territoryButton;
    public UnityEngine.UI.Button detailButton;
    public Brirezo.Views.FirstAnniversary.FirstAnniversaryItem[] items;
    public Brirezo.Components.PopupHeader header;
  }

  public class FirstAnniversaryDetailView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
  }
}
