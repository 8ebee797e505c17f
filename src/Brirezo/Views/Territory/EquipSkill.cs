/*
 * Shows an equipment's front and back skill names, each with its title label.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;

namespace Brirezo.Views.Territory {
	public class EquipSkill : MonoBehaviour {
		public Text front;

		public Text back;

		//前スキルラベル
		public GameObject frontSkillTitle;

		//後スキルラベル
		public GameObject backSkillTitle;

		public void SetEquipSkill(Or.Serialization.JsonDictionary info){
			// A null name hides both the text and its title, so text left from a previous item
			// does not show. Front and back are decided separately.
			if(info["front_skill_name"] != null){
				this.front.gameObject.SetActive(true);
				this.frontSkillTitle.SetActive(true);
				this.front.text = (string)info["front_skill_name"];
			}else{
				this.front.gameObject.SetActive(false);
				this.frontSkillTitle.SetActive(false);
			}

			if(info["back_skill_name"] != null){
				this.back.gameObject.SetActive(true);
				this.backSkillTitle.SetActive(true);
				this.back.text = (string)info["back_skill_name"];
			} else {
				this.back.gameObject.SetActive(false);
				this.backSkillTitle.SetActive(false);
			}
		}
	}
}
