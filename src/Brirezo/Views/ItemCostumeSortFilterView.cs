/*
 * Holds the costume sort popup's buttons and panels, which the action fills from its Args.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;
  using Brirezo.Views.Item;

  public class ItemCostumeSortFilterView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button acceptButton = null;
    public SortSelectPanel sortSelectPanel = null;
    public JobFilterSelectPanel jobFilterSelectPanel = null;
    public EquipFilterSelectPanel equipFilterSelectPanel = null;
    /// <summary>
    /// Toggled together with the equip filter panel.
    /// </summary>
    public GameObject separator = null;
  }
}
