/*
 * Fills the material buttons from the equipment's need_materials list. When the list is empty, the
 * section title and every button are hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class EquipRareItems : MonoBehaviour {

		public EquipRareItemButton[] equipRareItemButtons;

		//装備アイコンに素材が必要な場合表示する。
		public GameObject title;

		public void SetEquipRareItems(Or.Serialization.JsonDictionary equipItemInfo, Or.Serialization.JsonCollection itemsInfo){
			this.title.SetActive(true);

			var materials = (Or.Serialization.JsonCollection)equipItemInfo["need_materials"];

			if(materials.Count == 0){
				foreach (var item in equipRareItemButtons) {
					item.gameObject.SetActive(false);
				}

				//描画用データが取得できなかった場合は素材セクションは非表示。
				this.title.SetActive(false);
				return;
			}

			for(int i = 0;i < equipRareItemButtons.Length; i++) {
				// Buttons past the material count are hidden: with 2 materials and 4 buttons,
				// buttons 0 and 1 are filled and 2 and 3 are hidden. Materials beyond the last
				// button are not shown.
				if(materials.Count - 1 < i) {
					equipRareItemButtons[i].gameObject.SetActive(false);
				} else {
					equipRareItemButtons[i].SetEquipRareItemButton((Or.Serialization.JsonDictionary)materials[i], itemsInfo);

					equipRareItemButtons[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
