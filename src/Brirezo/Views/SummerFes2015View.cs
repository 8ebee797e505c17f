using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  /// <summary>
  /// Buttons and header of the summer event menu.
  /// Fields for the summer top screen; the banners lead to the same screens as the main buttons.
  /// </summary>
  public class SummerFes2015View : Brirezo.Core.View
  {
    public PopupHeader header;

    public Button homeButton;
    public Button questButton;
    public Button territoryButton;
    public Button shootingButton;
    public Button pesterChestButton;
    public Button tradeButton;
    public Button eventInfoButton;
    public Button shootingBannerButton;
    public Button tradeBannerButton;
  }
}
