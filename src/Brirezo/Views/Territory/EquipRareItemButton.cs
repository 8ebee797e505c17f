/*
 * Shows one material that an equipment needs: its icon, the needed quantity, and whether the
 * player owns enough.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class EquipRareItemButton : MonoBehaviour {
		public Image image;

		public Text itemCount;

		public Button button;

		public GameObject selectImg;

		public Or.Serialization.JsonDictionary rareItemInfo { get; private set; }

		public void SetEquipRareItemButton(Or.Serialization.JsonDictionary materialInfo, Or.Serialization.JsonCollection itemsInfo){
			this.rareItemInfo = materialInfo;

			this.image.gameObject.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetItemIconPath((int)materialInfo["image_id"]));

			// The owned entry is matched on item_id compared as strings, so the two records need
			// not store the id as the same numeric type.
			var itemInfo = (Or.Serialization.JsonDictionary)itemsInfo.Where(i => i["item_id"].ToString() == materialInfo["item_id"].ToString()).FirstOrDefault();

			// Red marks a shortfall: either no owned entry, or for example 2 owned against 3
			// needed. Owning exactly the needed amount shows white.
			if (itemInfo == null) {
				this.itemCount.color = Color.red;
			}else if ((int)itemInfo["quantity"] < (int)materialInfo["quantity"]) {
				this.itemCount.color = Color.red;
			}else{
				this.itemCount.color = Color.white;
			}

			this.itemCount.text = "×" + (string)materialInfo["quantity"];
		}
	}
}
