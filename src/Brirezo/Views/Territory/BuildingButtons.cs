/*
 * Plays a staggered rise of the building buttons. AnimationButtons hooks each button's completion
 * callback to this component, then a coroutine starts the moves from the last pair down to index
 * 0, 0.05 s apart, and skips inactive buttons. Completion of index 0, which starts last, raises
 * onAnimationCompleteDelegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {

	public class BuildingButtons : MonoBehaviour {

		//ボタンプレファブ
		public GameObject buttonsPrefab;

		//建物ボタンスプライト
		//各建物のスプライトをインスペクターからセットしてください
		public ButtonPair[] buttonPairs;

		public string builName;

		public OnAnimationCompleteDelegate onAnimationCompleteDelegate;

		public delegate void OnAnimationCompleteDelegate();

		//ボタンペア構造体
		[System.Serializable]
		public class ButtonPair {
			public string type;

			public Button button;

			public Sprite sprite;
		}

		public void AnimationButtons() {
			for (int i = 0; i < this.buttonPairs.Length - 1; i++) {
				this.buttonPairs[i].button.gameObject.GetComponent<BuildingButton>().onCompleteDelegate = (j) => {
					OnCompleteAnimationButton (j);
				};
			}

			StartCoroutine(UpButtonAnimation());
		}

		//ボタン上昇アニメーション
		private IEnumerator UpButtonAnimation(){
			for(int i = buttonPairs.Length - 1;i >= 0;i--){
				int j = i;

				if(buttonPairs[j].button.gameObject.activeInHierarchy) {
					this.buttonPairs[j].button.gameObject.GetComponent<BuildingButton>().UpButtonAnimation(j);

					// The wait follows only an active button, so hidden buttons add no delay; with
					// 4 active pairs the last move starts 0.15 s after the first.
					yield return new WaitForSeconds(0.05f);
				}
			}
		}

		private void OnCompleteAnimationButton(int pairIndex) {
			// Other indices are ignored, and the sequence counts as done when pair 0 finishes.
			if(pairIndex == 0 && onAnimationCompleteDelegate != null) {
				onAnimationCompleteDelegate();
			}
		}
	}
}
