/*
 * Fills an equipment list box with one icon per owned equipment entry and marks icons by product
 * id. Initialize subscribes the filter button and then calls Refresh. Later reloads should call
 * Refresh alone, because calling Initialize again adds another subscription. Refresh replaces the
 * icon array and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Views.Territory{
	public class EquipBoxList : ListBox<EquipBoxIcon> {
		
		//プレイヤーが持ってる装備の情報を渡して初期化
		public void Initialize(Or.Serialization.JsonCollection equipItemsInfo) {
            filterButtonUI.buttonUI.OnClickAsObservable().Subscribe(_ => OnClickFilterButton());

			this.Refresh(equipItemsInfo);
		}

		//プレイヤーが持ってる装備の情報を渡して再初期化
		public void Refresh(Or.Serialization.JsonCollection equipItemsInfo) {
			// The highlight is hidden and parked under the placeholder before the icons are
			// cleared and rebuilt.
			if(this.lightUI != null) {
				this.lightUI.SetActive(false);
				this.lightUI.transform.SetParent(this.placeHolder.transform);
			}

			this.Clear();

            var icons = new List<EquipBoxIcon>();

            foreach (Or.Serialization.JsonDictionary equipInfo in equipItemsInfo) {
                GameObject equipItemObj = this.InnerInstantiateObject();
                var icon = equipItemObj.GetComponent<EquipBoxIcon>();
                // Each click handler captures its own icon, because icon is declared inside the
                // loop.
                icon.button.OnClickAsObservable().Subscribe(_ => this.OnClickIcon(icon));
                icon.Initialize((int)equipInfo["icon_id"], equipInfo);

                icons.Add(icon);
			}

            this.m_icons = icons.ToArray();
            this.selectedIcon = null;
        }

		//装備スロットの装備をすでにをもってたら使用画像を表示する
		public void Select(int productId) {
			// Array.Find returns null when no icon has this product id, and that null is passed on
			// to Select.
			EquipBoxIcon icon = System.Array.Find(this.m_icons, i => ((int)i.equipmentInfo["product_id"]) == productId);
			this.Select(icon);
		}

		public void UnSelect(int productId) {
			EquipBoxIcon icon = System.Array.Find(this.m_icons, i => ((int)i.equipmentInfo["product_id"]) == productId);
            this.UnSelect(icon);
		}
	}
}
