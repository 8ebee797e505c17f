/*
 * Scene fields for the Valentine trade screen: a tradeItem object, a scroll rect, a horizontal
 * layout group, the chocolate count text, header and top button.
 */
namespace Brirezo.Views
{
  public class Event2016ValentineTradeView : Brirezo.Core.View
  {
    public UnityEngine.GameObject tradeItem;
    public Brirezo.Components.UI.ScrollRect scrollRect;
    public UnityEngine.UI.HorizontalLayoutGroup items;
    public UnityEngine.UI.Text chocoCount;
    public Brirezo.Components.PopupHeader header;
    public UnityEngine.UI.Button topButton;
  }
}
