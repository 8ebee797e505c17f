/*
 * Scene field for the how-to popup: its close button.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class SummerFes2015HowtoView : Brirezo.Core.View
  {
    public Button closeButton;
  }
}
