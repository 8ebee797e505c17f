/*
 * Sets the expander sort popup's sort key and job filter from its Args. On accept, it reports the
 * pair through OnChanged when either value differs from the opening values, and closes the popup
 * either way.
 */
namespace Brirezo.Views
{
  using System.Collections;
  using Or.Serialization;
  using Brirezo.Core;

  public class ItemExpanderSortFilterAction : ItemSortFilterAction<ItemExpanderSortFilterView>
  {
    private Args _args = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.sortSelectPanel.selectedKey = _args.sortType;
      view.expanderFilterSelectPanel.gameObject.SetActive(true);
      view.expanderFilterSelectPanel.selectedJobId = _args.jobId;

      view.acceptButton.onClick.AddListener(OnClickAccept);
      view.closeButton.onClick.AddListener(RemoveSelf);

      yield break;
    }

    private void OnClickAccept()
    {
      if (view.expanderFilterSelectPanel.selectedJobId != _args.jobId ||
          view.sortSelectPanel.selectedKey != _args.sortType)
      {
        // Expanders carry no equip type, so null is passed for it.
        OnChanged(view.expanderFilterSelectPanel.selectedJobId, view.sortSelectPanel.selectedKey, null);
      }
      RemoveSelf();
    }
  }
}
