/*
 * Popup for filtering an equipment list by part, job, sort key and equipment type. The panels are
 * seeded from Args; the part is tracked in m_part as filter buttons are clicked, while job, sort
 * and type are read from their panels only when the entry button is pressed. Both buttons close
 * the popup through RemoveSelf with a Result: entry returns every current selection, while close
 * returns the current part but the job, sort and type originally passed in.
 */
namespace Brirezo.Views
{
	using Brirezo.Core;
	using Brirezo.Models;
	using Or.Serialization;
	using System.Collections;

	public class AtelierEquipFilterPopupAction : ItemSortFilterAction<AtelierEquipFilterPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly int part;
			public readonly int jobId;
			public readonly string sortType;
			public readonly string equipType;

			public Args(int part, int jobId, string sortType, string equipType)
			{
				this.part = part;
				this.jobId = jobId;
				this.sortType = sortType;
				this.equipType = equipType;
			}
		}

		public class Result : ActionResult
		{
			public int selectPart;
			public int selectJob;
			public string selectSort;
			public string selectEquipType;

			public Result(int part, int job, string sort, string equipType)
			{
				selectPart = part;
				selectJob = job;
				selectSort = sort;
				selectEquipType = equipType;
			}
		}

		private Args m_args;
		/// <summary>
		/// Starts at Args.part, changes with each filter button click, and is returned by both the
		/// close and entry buttons.
		/// </summary>
		private int m_part;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			Initialized();
			yield break;
		}

		private void Initialized()
		{
			m_part = m_args.part;

			// All filter buttons are made interactable before Initialize marks the current part.
			ActiveAllFilterButton();
			view.filterButtons.Initialize(m_part);

			view.jobFilterSelectPanel.selectedJob = m_args.jobId;

			view.sortSelectPanel.selectedKey = m_args.sortType;

			view.equipFilterSelectPanel.selectedEquipType = m_args.equipType;

			SetListener();
		}

		private void SetListener()
		{
			for (int i = 0; i < view.filterButtons.filterGroups.Length; i++)
			{
				// Copied into a local so each listener captures its own group's part; capturing i
				// would give every listener the value i has after the loop ends.
				int partNumber = view.filterButtons.filterGroups[i].part;
				view.filterButtons.filterGroups[i].button.onClick.AddListener(() =>
				{
					OnClickFilterButton(partNumber);
				});
			}

			view.header.closeButton.onClick.AddListener(() =>
			{
				// A part change survives close, e.g. opened with part 1, part 3 clicked, then
				// closed: the Result carries part 3 with the original job, sort and type.
				RemoveSelf(new Result(m_part, m_args.jobId, m_args.sortType, m_args.equipType));
			});

			view.entryButton.onClick.AddListener(() =>
			{
				OnClickEntryButton();
			});
		}

		private void OnClickFilterButton(int part)
		{
			m_part = part;
			view.filterButtons.SetFilterKindButton(m_part);
		}

		private void OnClickEntryButton()
		{
			RemoveSelf(new Result(m_part, view.jobFilterSelectPanel.selectedJob, view.sortSelectPanel.selectedKey, view.equipFilterSelectPanel.selectedEquipType));
		}

		private void ActiveAllFilterButton()
		{
			for (int i = 0; i < view.filterButtons.filterGroups.Length; i++)
			{
				view.filterButtons.filterGroups[i].button.interactable = true;
			}
		}
	}
}
