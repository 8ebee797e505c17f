/*
 * Shows an equipment's stat bonuses in groups set up in the inspector, each keyed by a status name
 * in the info record.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class EquipStatus : MonoBehaviour {

		//装備ステータス格納変数
		[SerializeField] EquipStatusGroup[] equipStatusGroups;

		[System.Serializable]
		public class EquipStatusGroup{
			//装備ステータスの種類
			public string statusType;

			//装備ステータス情報
			public Text number;

			//ステータスグループ
			public GameObject groupObj;
		}

		public void SetEquipStatus(Or.Serialization.JsonDictionary info){
			// A group shows only when its key is present and its value is non-zero. For example,
			// an entry of 12 reads "+12", while 0 or a missing key hides the group.
			foreach (var item in equipStatusGroups) {
				//装備情報に指定したステータスが存在するかどうか
				if(info.ContainsKey(item.statusType)){
					//ステータスが0以上かどうか
					if((int)info[item.statusType] == 0){
						//0だったら非表示
						item.groupObj.SetActive(false);
					}else{
						item.groupObj.SetActive(true);
						//ステータスを表示
						item.number.text = "+" + info[item.statusType].ToString();
					}
				}else{
					//指定がなかったら非表示
					item.groupObj.SetActive(false);
				}
			}
		}
	}
}
