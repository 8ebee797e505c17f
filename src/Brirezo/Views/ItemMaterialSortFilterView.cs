/*
 * Holds the material sort popup's buttons and its single sort panel.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;
  using Brirezo.Views.Item;

  public class ItemMaterialSortFilterView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button acceptButton = null;
    public SortSelectPanel sortSelectPanel = null;
  }
}
