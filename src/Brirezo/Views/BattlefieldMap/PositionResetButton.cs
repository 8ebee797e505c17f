/*
 * Recenters the camera on the main unit when the button is clicked. The Vector2 round trip keeps
 * only x and y, so the camera's z is set to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UniRx;
using Or.UI;

namespace Brirezo.Views.BattlefieldMap {

	[RequireComponent(typeof(Button))]
	public class PositionResetButton : MonoBehaviour {
		
		[SerializeField]
		private Button m_button;
		
		[SerializeField]
		private CameraScaler m_camera;
		
		private BattlefieldMapAction m_battlefield;
		
		/// <summary>
		/// Found lazily with FindObjectOfType on first use and then cached. If none is found, the
		/// search runs again on the next access.
		/// </summary>
		public BattlefieldMapAction battlefield {
			get {
				if (m_battlefield == null) {
					m_battlefield = GameObject.FindObjectOfType<BattlefieldMapAction>();
				}
				return m_battlefield;
			}
		}
		
		private void Start() {
			
			m_button.OnClickAsObservable().Subscribe(_ => {
				
				var position = (Vector2)battlefield.mainUnit.transform.position;
				
				m_camera.transform.position = (Vector3)position;
			});
		}
	}
}
