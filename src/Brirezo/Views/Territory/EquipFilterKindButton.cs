/*
 * Keeps the part filter buttons' images in step with the selected equipment part.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Brirezo.Views.Territory {
	public class EquipFilterKindButton : MonoBehaviour {

		public EquipFilterKindGroup[] filterGroups;

		[System.Serializable]
		public class EquipFilterKindGroup {

			//フィルターをする装備の配列（武器、盾、ヘッドなど）
			public int part;

			public Button button;

			public Sprite select;

			public Sprite unSelect;

			public Image target;
		}

		//装備一覧画面が開かれた時の一番最初に選択されているフィルターの装備配列
		public void Initialize(int part) {

			// Only the matching group is switched to its selected sprite. The other groups are
			// left as they are, and an unknown part changes nothing.
			EquipFilterKindGroup button = filterGroups.Where(i => i.part == part).FirstOrDefault();

			if(button == null) {
				return;
			}

			button.target.sprite = button.select;
		}

		//装備一覧画面で特定の装備配列（武器、盾、ヘッドなど）を押下した際の画像変更
		public void SetFilterKindButton(int part) {
			// Every group is set, so the groups with this part show selected and all others show
			// unselected.
			foreach (EquipFilterKindGroup group in this.filterGroups) {
				if (group.part == part) {
					group.target.sprite = group.select;
				} else {
					group.target.sprite = group.unSelect;
				}
			}
		}
	}
}
