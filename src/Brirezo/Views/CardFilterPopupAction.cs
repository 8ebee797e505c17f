/*
 * Drives a filter popup where the user picks one job filter and one sort type, then reports the
 * pair through OnDecide or signals OnCancel. OnViewLoad copies the starting choices from Args, has
 * the sort button group show the offered sort types, and paints each button's select or unselect
 * state. Click subscriptions are made only during that first refresh, guarded by m_initialized.
 * Each later click updates m_sortType or m_jobId and repaints just that button group, so the view
 * follows the current choice.
 */
using System;
using System.Collections;
using UniRx;
using Brirezo.Core;
using Brirezo.Types;
using Or.DI;

namespace Brirezo.Views
{
	public class CardFilterPopupAction : FilterPopupAction<CardFilterPopupView>
	{
		/// <summary>
		/// Arguments passed when the popup opens: the sort types to offer, the preselected sort
		/// type and the preselected job id.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly SortType[] sortTypes;
			public readonly SortType selectSortType;
			public readonly int filteringJobId;

			public Args(SortType[] sortTypes, SortType selectSortType, int filteringJobId)
			{
				this.sortTypes = sortTypes;
				this.selectSortType = selectSortType;
				this.filteringJobId = filteringJobId;
			}
		}

		/// <summary>
		/// Set at the end of Initialize. Until then the Refresh methods also subscribe click
		/// handlers, so the first refresh must run while this is still false or no button would
		/// react.
		/// </summary>
		protected bool m_initialized = false;

		protected SortType m_sortType;

		protected int m_jobId;

		public event System.Action<SortType, int> OnDecide;
		public event System.Action OnCancel;

		private Args m_args = null;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = (Args)eventData.args;
			Initialize();

			// Initialize runs synchronously and sets the flag before returning, so this loop ends
			// without yielding.
			while (!m_initialized)
			{
				yield return null;
			}
		}

		private void Initialize()
		{
			m_sortType = m_args.selectSortType;
			m_jobId = m_args.filteringJobId;

			// Activates only the buttons whose sort type is in the Args list. RefreshSortButtons
			// still gives every pair, active or not, a state and a click subscription.
			view.sortButtons.Initialize(m_args.sortTypes);

			RefreshJobButtons();
			RefreshSortButtons();

			m_initialized = true;
		}

		private void OnViewAdd()
		{
			view.header.backButton.interactable = true;
			view.header.closeButton.interactable = true;
			view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.decideButton.OnClickAsObservable().Subscribe(_ => OnClickDecideButton());
		}

		protected virtual void OnClickCancelButton()
		{
			OnCancel();
		}

		protected virtual void OnClickDecideButton()
		{
			OnDecide(m_sortType, m_jobId);
		}

		protected void RefreshJobButtons()
		{
			var buttons = view.filterButtons;
			// The all button is paired with job id 0. A button is selected when its id equals
			// m_jobId, so with m_jobId 0 only the all button shows select.
			RefreshJobButton(buttons.all, 0);
			RefreshJobButton(buttons.fighter, 101);
			RefreshJobButton(buttons.ronin, 102);
			RefreshJobButton(buttons.archer, 103);
			RefreshJobButton(buttons.soldier, 104);
			RefreshJobButton(buttons.warrior, 105);
			RefreshJobButton(buttons.cleric, 106);
            RefreshJobButton(buttons.logue,  107);
            RefreshJobButton(buttons.magician,108);
        }

		protected void RefreshJobButton(FilterPopup.FilterPopupButton button, int jobId)
		{
			// Buttons left unassigned in the view are null and are skipped.
			if (button != null)
			{
				button.state = jobId == m_jobId ? "select" : "unselect";

				// Subscribe only on the first pass. Later refreshes from SelectFilteringJob would
				// otherwise add one more handler on every click.
				if (!m_initialized)
				{
					button.buttonUI.OnClickAsObservable().Subscribe(_ => SelectFilteringJob(jobId));
				}
			}
		}

		protected void RefreshSortButtons()
		{
			var buttons = view.sortButtons;

			foreach (var sortPair in buttons.sortPairs)
			{
				var sortType = sortPair.sortType;
				var sortButton = sortPair.sortButton;

				RefreshSortButton(sortButton, sortType);
			}
		}

		protected void RefreshSortButton(FilterPopup.FilterPopupButton button, SortType sortType)
		{
			if (button != null)
			{
				button.state = sortType == m_sortType ? "select" : "unselect";

				if (!m_initialized)
				{
					button.buttonUI.OnClickAsObservable().Subscribe(_ => SelectSortingType(sortType));
				}
			}
		}

		/// <summary>
		/// Reached from a job button click. It stores the id and repaints every job button, so the
		/// previously chosen one turns unselect.
		/// </summary>
		protected void SelectFilteringJob(int jobId)
		{
			m_jobId = jobId;

			RefreshJobButtons();
		}

		protected void SelectSortingType(SortType sortType)
		{
			m_sortType = sortType;

			RefreshSortButtons();
		}
	}
}
