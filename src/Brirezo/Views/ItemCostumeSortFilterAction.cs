/*
 * Fills the costume sort and filter popup from its Args and reports changed choices when the user
 * accepts. OnViewLoad sets the sort key and job filter, plus the equip filter when an equip type
 * is present. OnClickAccept compares the panels against the stored Args.
 */
namespace Brirezo.Views
{
  using System.Collections;
  using Brirezo.Core;

  public class ItemCostumeSortFilterAction : ItemSortFilterAction<ItemCostumeSortFilterView>
  {
    private Args _args = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.sortSelectPanel.selectedKey = _args.sortType;
      view.jobFilterSelectPanel.selectedJob = _args.jobId;

      // An empty or null equip type hides the equip filter together with its separator.
      if (string.IsNullOrEmpty(_args.equipType))
      {
        view.equipFilterSelectPanel.gameObject.SetActive(false);
        view.separator.SetActive(false);
      }
      else
      {
        view.equipFilterSelectPanel.gameObject.SetActive(true);
        view.separator.SetActive(true);
        view.equipFilterSelectPanel.selectedEquipType = _args.equipType;
      }

      view.acceptButton.onClick.AddListener(OnClickAccept);
      view.closeButton.onClick.AddListener(RemoveSelf);

      yield break;
    }

    private void OnClickAccept()
    {
      // Any change in job, sort key or equip type is passed to OnChanged. Unchanged choices just
      // close the popup.
      if (view.jobFilterSelectPanel.selectedJob != _args.jobId ||
          view.sortSelectPanel.selectedKey != _args.sortType ||
          view.equipFilterSelectPanel.selectedEquipType != _args.equipType)
      {
        OnChanged(view.jobFilterSelectPanel.selectedJob, view.sortSelectPanel.selectedKey, view.equipFilterSelectPanel.selectedEquipType);
      }
      RemoveSelf();
    }
  }
}
