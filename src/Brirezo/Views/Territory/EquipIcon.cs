/*
 * Shows a job icon by instantiating the layout prefab and passing it the job id and icon type.
 * Every Initialize overload ends in Validate, which rebuilds the single child icon, and Layout
 * runs Validate too.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Components;

namespace Brirezo.Views.Territory {
	public class EquipIcon : PrefabLayout {

		//職業ID
		[SerializeField] int m_jobId;

		//ジョブアイコンのタイプ選択
		[SerializeField] JobIconImage.IconType m_iconType;

		public int jobId{
			get{
				return this.m_jobId;
			}
			set{
				this.m_jobId = value;
				if(this.prefab != null) {
					this.Validate();
				}
			}
		}

		//装備の職業IDを指定して初期化
		public void Initialize(double jobId) {
			// The double goes through its string form, so 3.0 parses as 3, while a fractional
			// value such as 2.5 makes int.Parse throw.
			this.Initialize(int.Parse(jobId.ToString()), this.m_iconType);
		}

		//アイコンのタイプと装備の職業IDを指定して初期化
		public void Initialize(int jobId) {
			this.Initialize(jobId, this.m_iconType);
		}

		//アイコンのタイプ、装備の職業IDを指定して初期化
		public void Initialize(int jobId, JobIconImage.IconType iconType) {
			this.m_jobId = jobId;
			this.m_iconType = iconType;
			this.Validate();
		}

		public void Validate() {
			if(this.prefab == null) {
				return;
			}

			// The old icon is cleared before a new one is made, placed at this object's origin and
			// given this RectTransform's size.
			this.Clear();

			var icon = this.InnerInstantiateObject();
			var iconRectTransform = icon.GetComponent<RectTransform>();
			iconRectTransform.localPosition = Vector3.zero;
			iconRectTransform.sizeDelta = this.GetComponent<RectTransform>().sizeDelta;

			JobIconImage jobIconImage = icon.GetComponent<JobIconImage>();
			jobIconImage.jobId = this.jobId;
			jobIconImage.iconSize = this.m_iconType;
		}

		public override void Layout() {
			this.Validate();
		}
	}
}
