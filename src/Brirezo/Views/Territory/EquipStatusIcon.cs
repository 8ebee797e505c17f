/*
 * Sets a status icon's sprite and size from an inspector table keyed by status name.
 */
using System;
using UnityEngine;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using System.Linq;
using UnityEngine.UI;

namespace Brirezo.Views.Territory{
	public class EquipStatusIcon : MonoBehaviour {

		//ステータスの種類とスプライトのペア
		[SerializeField] EquipStatusIconSprite[] equipStatusIcons;

		public Image target;

		[System.Serializable]
		public class EquipStatusIconSprite {

			public string key;

			public Sprite sprite;

			public Vector2 size;
		}

		public void Initialize(string key) {
			// The first entry with this key is used. An unknown key leaves the sprite and size
			// unchanged, while a known key always applies both, even an empty sprite.
			EquipStatusIconSprite keyPair = equipStatusIcons.Where(i => i.key == key).FirstOrDefault();

			if(keyPair == null) {
				return;
			}

			target.sprite = keyPair.sprite;
			RectTransform rect = this.target.gameObject.transform as RectTransform;
			rect.sizeDelta = keyPair.size;
		}
	}
}
