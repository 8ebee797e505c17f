/*
 * Shows an equipment's bonus effects in fixed slots, pairing each dictionary key with its value by
 * position.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;
using System.Linq;

namespace Brirezo.Views.Territory {
	public class EquipEffectStatus : MonoBehaviour {

		//装備効果格納変数
		[SerializeField] EquipEffectPair[] m_effectPairs;

		[System.Serializable]
		public class EquipEffectPair{

			public GameObject obj;

			//アイコン
			public EquipStatusIcon icon;

			//ステータス情報
			public Text text;
		}

		public void Initialize(Or.Serialization.JsonDictionary effects){
			for(int i = 0;i < m_effectPairs.Length;i++){
				// With 2 effects and 4 slots, slots 0 and 1 show the key's icon and "+value" and
				// slots 2 and 3 are hidden; effects beyond the last slot are not shown.
				if(effects.Count > i){
					this.m_effectPairs[i].obj.SetActive(true);
					this.m_effectPairs[i].icon.Initialize(effects.Keys.ToArray()[i].ToString());
					this.m_effectPairs[i].text.text = "+" + effects.Values.ToArray()[i].ToString();
				}else{
					this.m_effectPairs[i].obj.SetActive(false);
				}
			}
		}
    }
}
