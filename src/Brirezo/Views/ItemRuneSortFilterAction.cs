/*
 * Rune sort popup. The job value goes into the ability filter panel. On accept, a changed job or
 * sort key is reported through OnChanged, and then the popup closes.
 */
namespace Brirezo.Views
{
  using System.Collections;
  using Or.Serialization;
  using Brirezo.Core;

  public class ItemRuneSortFilterAction : ItemSortFilterAction<ItemRuneSortFilterView>
  {
    private Args _args = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.sortSelectPanel.selectedKey = _args.sortType;
      view.abilityFilterSelectPanel.selectedJob = _args.jobId;

      view.acceptButton.onClick.AddListener(OnClickAccept);
      view.closeButton.onClick.AddListener(RemoveSelf);

      yield break;
    }

    private void OnClickAccept()
    {
      if (view.abilityFilterSelectPanel.selectedJob != _args.jobId ||
          view.sortSelectPanel.selectedKey != _args.sortType)
      {
        // Runes have no equip type filter, so null is passed.
        OnChanged(view.abilityFilterSelectPanel.selectedJob, view.sortSelectPanel.selectedKey, null);
      }
      RemoveSelf();
    }
  }
}
