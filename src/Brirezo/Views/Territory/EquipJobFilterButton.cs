/*
 * Keeps the job filter buttons' images in step with the selected job id.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Brirezo.Views.Territory {
	public class EquipJobFilterButton : MonoBehaviour {

		public EquipJobFilterGroup[] jobGroups;

		[System.Serializable]
		public class EquipJobFilterGroup {

			//フィルターする装備の職業ID配列
			public int jobId;

			public Button button;

			public Sprite select;

			public Sprite unSelect;

			public Image target;
		}

		//装備一覧画面が開かれた時の一番最初に選択されているフィルターの装備職業ID
		public void Initialize(int jobId) {

			// Only the matching group gets its selected sprite. The rest are untouched, and an
			// unknown job id changes nothing.
			EquipJobFilterGroup button = jobGroups.Where(i => i.jobId == jobId).FirstOrDefault();

			if(button == null) {
				return;
			}

			button.target.sprite = button.select;
		}

		//装備一覧画面で特定の装備職業を押下した際の画像変更
		public void SetEquipJobFilter(int jobId) {
			// Every group is updated, so only the groups with this job id show selected.
			foreach (var group in jobGroups) {
				if (group.jobId == jobId) {
					group.target.sprite = group.select;
				} else {
					group.target.sprite = group.unSelect;
				}
			}
		}
	}
}
