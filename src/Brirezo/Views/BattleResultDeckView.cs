/*
 * Holds the references BattleResultDeckAction drives: title, next button and unit growth panels.
 */
namespace Brirezo.Views
{
  using Components.BattleResult; // UnitPanels
  using Brirezo.Core;
  using UnityEngine;
  using UnityEngine.UI;
  using BattleResult;

  public class BattleResultDeckView : View
  {
    public ResultQuestTitle resultTitle;
    public Button nextButton;
    public UnitPanels unitPanels;
  }
}
