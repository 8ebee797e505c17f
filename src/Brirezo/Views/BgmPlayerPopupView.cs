/*
 * Holds the BGM popup's header, item prefab, left and right item columns, and reset button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
  public class BgmPlayerPopupView : Brirezo.Core.View
  {
    public PopupHeader header;

    public GameObject ButtonItemObj;

    public Transform UIrootR;

    public Transform UIrootL;

    public Button ResetButton;
  }
}
