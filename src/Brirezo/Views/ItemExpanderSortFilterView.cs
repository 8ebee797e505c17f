/*
 * Holds the expander sort popup's buttons, sort panel and expander filter panel.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;
  using Brirezo.Views.Item;

  public class ItemExpanderSortFilterView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button acceptButton = null;
    public SortSelectPanel sortSelectPanel = null;
    public ExpanderFilterSelectPanel expanderFilterSelectPanel = null;
  }
}
