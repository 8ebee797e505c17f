/*
 * Popup for the expander list's sort key and job filter, seeded from ItemSortFilterAction.Args.
 * Accept calls OnChanged only when the job or sort differs from what was passed in, then closes;
 * the close button closes without reporting anything.
 */
namespace Brirezo.Views
{
	using Brirezo.Models;
	using Or.Serialization;
	using System.Collections;

	public class AtelierExpanderFilterPopupAction :
		ItemSortFilterAction<AtelierExpanderFilterPopupView>
	{
		private ItemSortFilterAction.Args _args;

		protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
		{
			_args = eventData.args as ItemSortFilterAction.Args;
			view.sortSelectPanel.selectedKey = _args.sortType;
			view.expanderFilterSelectPanel.selectedJobId = _args.jobId;

			view.entryButton.onClick.AddListener(OnClickAccept);
			view.header.closeButton.onClick.AddListener(RemoveSelf);
			yield break;
		}

		private void OnClickAccept()
		{
			// Reopening and accepting unchanged values closes without calling OnChanged.
			if (view.expanderFilterSelectPanel.selectedJobId != _args.jobId ||
			    view.sortSelectPanel.selectedKey != _args.sortType)
			{
				OnChanged(view.expanderFilterSelectPanel.selectedJobId,
				          view.sortSelectPanel.selectedKey);
			}
			RemoveSelf();
		}
	}
}
