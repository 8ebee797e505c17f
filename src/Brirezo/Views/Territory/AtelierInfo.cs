/*
 * Switches among the pages of an atelier info panel. After Initialize wires the buttons, each
 * button names a page key, and ChangePager shows every Pager whose key matches while hiding the
 * rest. Calling Initialize twice adds duplicate listeners.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class AtelierInfo : MonoBehaviour {

		//開閉ボタン
		public Button expanderButton;

		//強化ボタン
		public Button strongButton;

		//特補ボタン
		public Button setButton;

		//ステ補正ページボタン
		public Button strong1Button;

		//スパ補正ページボタン
		public Button strong2Button;

		//ぺージ用用変数
		[SerializeField] Pager[] pager;

		public void Initialize() {
			SetListener();
		}

		private void SetListener() {
			this.expanderButton.onClick.AddListener(() => { ChangePager("expander"); });
			this.strongButton.onClick.AddListener(() => { ChangePager("strong1"); });
			// These two page buttons open each other's page, so strong1 and strong2 toggle back
			// and forth.
			this.strong1Button.onClick.AddListener(() => { ChangePager("strong2"); });
			this.strong2Button.onClick.AddListener(() => { ChangePager("strong1"); });
			this.setButton.onClick.AddListener(() => { ChangePager("set"); });
		}

		private void ChangePager(string pageName){
			Debug.Log(pageName);
			// A name that matches no key hides every page.
			foreach(var item in pager){
				if(item.key == pageName){
					item.value.gameObject.SetActive(true);
				}else{
					item.value.gameObject.SetActive(false);
				}
			}
		}

		[System.Serializable]
		public class Pager{

			public string key;

			public GameObject value;
		}
	}
}
