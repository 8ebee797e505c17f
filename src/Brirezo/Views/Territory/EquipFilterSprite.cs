/*
 * Shows the job icon and part label for a filter, taken from an inspector table by part and job
 * id.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Territory
{
	public class EquipFilterSprite : MonoBehaviour {
		[SerializeField] EquipFilterSpriteGroup[] filterGroups;

		public Image jobIcon;

		public Image labelIcon;

		[System.Serializable]
		public class EquipFilterSpriteGroup{
			//装備の配列（武器、盾、ヘッドなど）
			public int part;

			//装備の職業配列
			public int jobId;

			//職業アイコン画像
			public Sprite jobIcon;

			//装備の部位ラベル画像
			public Sprite label;
		}

		public void Initialize(int part, int jobId) {
			// The first entry matching both values is used. With no match, both images stay
			// unchanged, and any sprite left empty in the entry keeps its image's current sprite.
			EquipFilterSpriteGroup spritePair = filterGroups.Where(i => i.jobId == jobId && i.part == part).FirstOrDefault();

			if(spritePair == null) {
				return;
			}

			if(spritePair.jobIcon != null){
				this.jobIcon.sprite = spritePair.jobIcon;
			}

			if(spritePair.label != null){
				this.labelIcon.sprite = spritePair.label;
			}
		}
	}
}
