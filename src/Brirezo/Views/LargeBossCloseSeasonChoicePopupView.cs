/*
 * Scene references for the season-close choice popup: one stats widget and one button for each
 * equipment option.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views;

namespace Brirezo.Views
{
  public class LargeBossCloseSeasonChoicePopupView : Brirezo.Core.View {
    public LargeBossEquipmentParam GrowthEqParam;
    public LargeBossEquipmentParam SavedEqParam;
    public Button growthEqButton;
    public Button savedEqButton;
  }
}
