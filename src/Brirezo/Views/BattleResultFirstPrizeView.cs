/*
 * Holds the references BattleResultFirstPrizeAction uses: title, next button, icon container,
 * selection highlight, info popup and icon prefab.
 */
namespace Brirezo.Views
{
  using Components.BattleResult;
  using Brirezo.Core;
  using UnityEngine;
  using UnityEngine.UI;
  using BattleResult;

  public class BattleResultFirstPrizeView : View
  {
    public ResultQuestTitle resultTitle;
    public Button nextButton;
    public RectTransform content;
    public GameObject lightUI;
    public InfoPopup infoPopupUI;
    public PrizeIcon prizeIconPrefab;
  }
}
