/*
 * Sets the attached Image's sprite to the one paired with a job id, first from the serialized id
 * in Awake and later through Initialize.
 */
using System;
using UnityEngine;
using System.Linq;
using Brirezo.Models;
using Brirezo.Components;

namespace Brirezo.Components
{
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class JobName : MonoBehaviour {

		[Serializable]
		public class JobNamePair
		{
			public int 			jobId;
			public Sprite	sprite;
		}
		
		[SerializeField]
		JobNamePair[] jobNames;

		[SerializeField]
		private int m_jobId;

		public void Initialize(double jobId) {
			// A whole value such as 3.0 prints as "3" and parses to 3; a fractional value fails to
			// parse.
			Initialize(int.Parse(jobId.ToString()));
		}

		public void Initialize(int jobId) {
			this.m_jobId = jobId;
			var jobIcon = Array.FindAll(jobNames, i => i.jobId == this.m_jobId).FirstOrDefault();
			if(jobIcon == null) { return; }
			var       icon = jobIcon.sprite;
			if( icon != null ){
				GetComponent<UnityEngine.UI.Image>().sprite = icon;
			}
		}	
			
		void Awake () {
			Initialize(m_jobId);
		}
	}
}
