/*
 * Holds two LWF players, the tap area that dismisses the finished effect, and a header for
 * Event16102801_EF1_PopupAction.
 */
using Brirezo.Components;
using Or.UI;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
  public class Event16102801_EF1_PopupView : Brirezo.Core.View
  {
    public LWFPX effectLWF;
    public LWFPX effectLWF2;
    public Button tapArea;

    public PopupHeader header;
  }
}
