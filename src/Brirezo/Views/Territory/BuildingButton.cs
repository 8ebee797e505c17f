/*
 * Raises one building button by upDistance over upTime with an iTween ease-out-back move, then
 * passes the index it was given back through onCompleteDelegate.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Territory {
	public class BuildingButton : MonoBehaviour {

		public delegate void OnCompleteDelegate(int i);

		//上に上がる距離
		public float upDistance = 105;

		//上に上がる時間
		public float upTime = 0.5f;

		public OnCompleteDelegate onCompleteDelegate;

		public void UpButtonAnimation(int i) {
			//アニメーション
			iTween.MoveBy(this.gameObject, iTween.Hash("y", this.upDistance, "time", this.upTime, "easetype", "easeOutBack", "oncomplete", "OnComplete", "oncompleteparams", i));
		}

		private void OnComplete(int i) {
			if(onCompleteDelegate != null)
				onCompleteDelegate(i);
		}
	}
}
