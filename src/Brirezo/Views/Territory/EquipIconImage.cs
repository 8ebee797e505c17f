/*
 * Sets this Image to the small, large or label sprite of an equipment type, taken from an
 * inspector table.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Brirezo.Views.Territory{
	[RequireComponent(typeof(Image))]
	public class EquipIconImage : MonoBehaviour {

		//装備種類とスプライトのペア
		//Image コンポーネントをアタッチ
		[SerializeField] EquipIconGroup[] equipIcons;

		[System.Serializable]
		public class EquipIconGroup{

			//装備種類
			public int equipType;

			//小アイコン
			public Sprite spriteSmall;

			//大アイコン
			public Sprite spriteLarge;

			//ラベル
			public Sprite spriteLabel;
		}

		public enum IconType{
			Small,
			Large,
			Label
		}

		public void Initialize(int equipType, IconType iconType) {
			// The first entry with this equipment type is used. With no entry, or when the chosen
			// sprite is empty, the Image keeps its current sprite.
			EquipIconGroup spritePair = equipIcons.Where(i => i.equipType == equipType).FirstOrDefault();

			if(spritePair == null) {
				return;
			}

			Sprite img = null;
			// Each enum value maps to one sprite field; any value outside the three leaves img
			// null.
			switch(iconType) {
			case IconType.Small:
				img = spritePair.spriteSmall;
				break;
			case IconType.Large:
				img = spritePair.spriteLarge;
				break;
			case IconType.Label:
				img = spritePair.spriteLabel;
				break;
			}

			if(img != null) {
				GetComponent<Image>().sprite = img;
			}
		}
	}
}
