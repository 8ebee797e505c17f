/*
 * Shows the food, wood, stone, iron and money an equipment needs and colours each one red when the
 * player's amount is below it. Each check is independent, so any mix of red and white can appear.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;

namespace Brirezo.Views.Territory {
	public class EquipResources : MonoBehaviour {
		//食料
		public Text food;

		//木材
		public Text wood;

		//石材
		public Text stone;

		//鉄
		public Text iron;

		//資金
		public Text coin;

		public void SetEquipResources(Or.Serialization.JsonDictionary info, UserResource userResource){
			this.food.text = info["need_food"].ToString();
			this.wood.text = info["need_wood"].ToString();
			this.stone.text = info["need_stone"].ToString();
			this.iron.text = info["need_iron"].ToString();
			this.coin.text = info["need_money"].ToString();

			// The comparisons are strict: needing 500 food with 500 owned stays white, while
			// needing 501 turns it red.
			if ((long)info["need_food"] > userResource.food) {
				food.color = Color.red;
			} else {
				food.color = Color.white;
			}

			if (userResource.wood < (long)info["need_wood"]) {
				wood.color = Color.red;
			} else {
				wood.color = Color.white;
			}

			if (userResource.stone < (long)info["need_stone"]) {
				stone.color = Color.red;
			} else {
				stone.color = Color.white;
			}

			if (userResource.iron < (long)info["need_iron"]) {
				iron.color = Color.red;
			} else {
				iron.color = Color.white;
			}

			if (userResource.money < (long)info["need_money"]) {
				coin.color = Color.red;
			} else {
				coin.color = Color.white;
			}
		}
	}
}
