/*
 * Material sort popup with a sort choice only. On accept, a changed key goes to OnChanged, and
 * then the popup closes.
 */
namespace Brirezo.Views
{
  using System.Collections;
  using Brirezo.Core;

  public class ItemMaterialSortFilterAction : ItemSortFilterAction<ItemMaterialSortFilterView>
  {
    private Args _args = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.sortSelectPanel.selectedKey = _args.sortType;

      view.acceptButton.onClick.AddListener(OnClickAccept);
      view.closeButton.onClick.AddListener(RemoveSelf);

      yield break;
    }

    private void OnClickAccept()
    {
      if (view.sortSelectPanel.selectedKey != _args.sortType)
      {
        // The job argument is -1 and the equip type is null, since this popup has no panels for
        // them.
        OnChanged(-1, view.sortSelectPanel.selectedKey, null);
      }
      RemoveSelf();
    }
  }
}
