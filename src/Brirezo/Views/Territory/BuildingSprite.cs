/*
 * Sets this Image's sprite from an inspector table keyed by rank and building name.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	[RequireComponent(typeof(Image))]
	public class BuildingSprite : MonoBehaviour {

		//建物名とスプライトのペア
		//建物のスプライトをアタッチしてください
		[SerializeField] BuildingSpritePair[] BuildingSprits;

		//建物名のとタイプペア構造体
		[System.Serializable]
		public class BuildingSpritePair {
			public int rank;

			public string buildingName;

			public Sprite sprite;
		}

		public void Initialize(int rank, string buildingName){
			// The first entry matching both rank and name wins. With no match, or a match that has
			// no sprite, the Image keeps the sprite it already had.
			BuildingSpritePair building = this.BuildingSprits.Where(i => i.rank == rank && i.buildingName == buildingName).FirstOrDefault();

			if(building == null) {
				return;
			}

			Sprite img = building.sprite;
			if(img != null) {
				GetComponent<Image>().sprite = img;
			}
		}
	}
}
