/*
 * Shows one job icon sized to this object's RectTransform. Setting jobId or calling any Initialize
 * overload stores the values and then calls Validate. Validate clears the previous child,
 * instantiates a fresh one from the prefab, and passes it the job id and icon type. Layout runs
 * the same rebuild.
 */
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	public class JobIcon : PrefabLayout
	{
		[SerializeField]
		private int m_jobId;

		[SerializeField]
		private JobIconImage.IconType m_iconType;

		#region property

		public int jobId
		{
			get
			{
				return m_jobId;
			}
			set
			{
				m_jobId = value;
				Validate();
			}
		}

		#endregion

		public void Initialize(double jobId)
		{
			// The double goes through its text, so a value with a fraction such as 2.5 makes
			// int.Parse throw FormatException.
			Initialize(int.Parse(jobId.ToString()), m_iconType);
		}

		public void Initialize(int jobId)
		{
			Initialize(jobId, m_iconType);
		}
		
		public void Initialize(int jobId, JobIconImage.IconType iconType)
		{
			m_jobId = jobId;
			m_iconType = iconType;
			Validate();
		}

		public void Validate()
		{
			// プレハブのない子がいたら表示できない
			if (prefab == null) { return; }
			
			// 一旦クリアしてから表示する
			Clear();

			var instance = InnerInstantiateObject();
			var instanceRect = instance.GetComponent<RectTransform>();
			instanceRect.localPosition = Vector3.zero;
			// The instance takes this object's size so the icon fills the slot. The prefab must
			// carry a JobIconImage for the two lines below.
			instanceRect.sizeDelta = GetComponent<RectTransform>().sizeDelta;

			var jobIconImage = instance.GetComponent<JobIconImage>();
			jobIconImage.jobId = m_jobId;
			jobIconImage.iconSize = m_iconType;
		}

		public override void Layout()
		{
			Validate();
		}
	}
}
