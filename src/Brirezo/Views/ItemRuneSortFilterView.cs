/*
 * Fields for the rune sort popup: close and accept buttons, the sort panel, and the ability filter
 * panel that holds the job value.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;
  using Brirezo.Views.Item;

  public class ItemRuneSortFilterView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button acceptButton = null;
    public SortSelectPanel sortSelectPanel = null;
    public AbilityFilterSelectPanel abilityFilterSelectPanel = null;
  }
}
