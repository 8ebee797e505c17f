/*
 * Holds references for the bath top screen: the header, card box list, bath count, the return,
 * random, remove and bath-in buttons, the prefab and parent used to spawn bath-in cards, and a
 * limit marker.
 */
using Brirezo.Components;
using Brirezo.Views.Event16102801;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801WomenBathTopView : Brirezo.Core.View
  {
    public PopupHeader header;
    public Event16102801CardBoxList cardBoxList;
    public Text bathCount;
    public Button allReturnButton;
    public Button randomButton;
    public Button allRemoveButton;
    public Button bathInButton;

    public Event16102801BathInCard bathInCardPrefab;
    public Transform bathInContent;
    public GameObject limit;
  }
}
