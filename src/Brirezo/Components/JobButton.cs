/*
 * Marks the selected job among a set of buttons by showing each entry's selection image only when
 * its jobId matches the given id, and hiding all others.
 */
using System;
using UnityEngine;
using Brirezo.Models;

namespace Brirezo.Components
{
	public class JobButton : MonoBehaviour {

		[Serializable]
		public class JobButtonPair
		{
			public int 			jobId;
			public UnityEngine.UI.Button button;
			public UnityEngine.UI.Image selectImg;
		}
		
		public JobButtonPair[] jobButtons;   	
		
		public void SetButtons(int jobId) {
			foreach(var j in jobButtons) {
				if(j.jobId == jobId) {
					j.selectImg.gameObject.SetActive(true);
				} else {
					j.selectImg.gameObject.SetActive(false);
				}
			}
		}
	}
}
