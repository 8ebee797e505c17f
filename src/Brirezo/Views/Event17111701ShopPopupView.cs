/*
 * Holds the shop popup's controls: the scroll area and layout group that receive the instantiated
 * ShopItem prefabs, the event point counter, the header with its close button, and a resource
 * indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class Event17111701ShopPopupView : Brirezo.Core.View
  {
    public GameObject tradeItem;
    public Brirezo.Components.UI.ScrollRect scrollRect;
    public HorizontalLayoutGroup items;
    public NumericText eventPointCount;
    public PopupHeader header;
    public ResourceIndicator resource;
    public GameObject ShopItem;
  }
}
