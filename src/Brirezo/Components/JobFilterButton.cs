/*
 * A filter button that shows a job icon and a sort label; setting either stored value redraws both
 * through Layout.
 */
namespace Brirezo.Components
{
	using UnityEngine;
	using UnityEngine.UI;
	using Or.UI;
	using Brirezo.Types;

	public class JobFilterButton : FilterButton
	{
		[SerializeField]
		private int m_filteringJobId;
		[SerializeField]
		private SortType m_sortType;

		public JobIcon jobIconUI;
		public SortLabel sortLabelUI;

		public int filteringJobId
		{
			get { return m_filteringJobId; }
			set
			{
				m_filteringJobId = value;
				Layout();
			}
		}

		public bool interactable
		{
			get { return buttonUI.interactable; }
			set
			{
				buttonUI.interactable = value;
				// The target graphic's StateImage is switched to "off" or "on" to match, so the
				// target graphic must carry a StateImage component.
				buttonUI.targetGraphic.GetComponent<StateImage>().state = (value == false ? "off" : "on");
			}
		}

		public SortType sortType
		{
			get { return m_sortType; }
			set
			{
				m_sortType = value;
				Layout();
			}
		}

		public override void Layout()
		{
			// Each part is drawn only when its UI reference is assigned.
			if (jobIconUI != null) LayoutJobIcon((JobId)m_filteringJobId);
			if (sortLabelUI != null) LayoutSortLabel(m_sortType);
		}

		/// <summary>
		/// Draws the given values without storing them in the fields and without null checks, so
		/// both UI references must be set.
		/// </summary>
		public void Layout(JobId jobId, SortType sortType)
		{
			LayoutJobIcon(jobId);
			LayoutSortLabel(sortType);
		}

		private void LayoutJobIcon(JobId jobId)
		{
			jobIconUI.jobId = (int)jobId;
		}

		private void LayoutSortLabel(SortType sortType)
		{
			sortLabelUI.Initialize(sortType);
		}
	}
}
