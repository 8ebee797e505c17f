/*
 * Holds the filter button's job filter and sort order as inspector-serialized values, and draws
 * the job icon and sort label through Layout. Layout only changes the widgets; it doesn't write
 * filteringJobId or sortType.
 */
using Brirezo.Components;
using Brirezo.Types;
using Brirezo;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Views.Event16102801
{
	public class Event16102801FilterButton : MonoBehaviour
	{
		public JobIconImage jobIconUI;
		public SortLabel sortLabelUI;
		public Button buttonUI;

		[SerializeField]
		private int m_filteringJobId;
		public int filteringJobId
		{
			get
			{
				return m_filteringJobId;
			}
			set
			{
				m_filteringJobId = value;
			}
		}

		[SerializeField]
		private SortType m_sortType;
		public SortType sortType
		{
			get
			{
				return m_sortType;
			}
			set
			{
				m_sortType = value;
			}
		}

		public bool interactable
		{
			get
			{
				return buttonUI.interactable;
			}
			set
			{
				buttonUI.interactable = value;
				// Expects the button's target graphic to carry a StateImage, whose state is set to
				// "on" or "off" to match.
				buttonUI.targetGraphic.GetComponent<StateImage>().state = value ? "on" : "off";
			}
		}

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
