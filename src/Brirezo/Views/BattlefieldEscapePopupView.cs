/*
 * Holds the popup's header, its cancel and give-up buttons, and the three prize-box count labels.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
public class BattlefieldEscapePopupView : Brirezo.Core.View
{
  public PopupHeader header;
  public Button      cancelButton;
  public Button      giveupButton;
  public Text prizeGoldNumUI;
  public Text prizeSilverNumUI;
  public Text prizeBronzeNumUI;
}
}
