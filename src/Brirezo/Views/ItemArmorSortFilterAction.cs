/*
 * Fills the armor sort and filter popup from its Args and reports changed choices when the user
 * accepts. OnViewLoad sets the sort key and job filter, and also the equip filter when an equip
 * type is given. OnClickAccept compares the panels against the Args stored at load.
 */
namespace Brirezo.Views
{
  using System.Collections;
  using Brirezo.Core;

  public class ItemArmorSortFilterAction : ItemSortFilterAction<ItemArmorSortFilterView>
  {
    private Args _args = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.sortSelectPanel.selectedKey = _args.sortType;
      view.jobFilterSelectPanel.selectedJob = _args.jobId;

      // Without an equip type, both the equip filter and its separator are hidden.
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
      // OnChanged runs only when the job, sort key or equip type differs from the opening values.
      // The popup closes either way.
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
