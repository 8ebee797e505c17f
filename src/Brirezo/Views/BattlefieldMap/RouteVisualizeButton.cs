/*
 * A toggle button for route display. Each click flips on, which switches the image between the
 * "on" and "off" keys and raises ChangeValueEvent with the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UniRx;
using Brirezo.Components.UI;

namespace Brirezo.Views.BattlefieldMap {

	[RequireComponent(typeof(Button))]
	public class RouteVisualizeButton : MonoBehaviour {
		
		[SerializeField]
		private Button m_button;
		
		[SerializeField]
		private ImageSelector m_image;
		
		private bool m_on;
		
		/// <summary>
		/// Starts as a no-op delegate so it can be invoked with no subscribers and no null check.
		/// </summary>
		private Action<bool> m_changeValueEvent = _ => { return; };
		
		public event Action<bool> ChangeValueEvent
		{
			add
			{
				m_changeValueEvent = (Action<bool>) Delegate.Combine(m_changeValueEvent, value);
			}
			remove
			{
				m_changeValueEvent = (Action<bool>) Delegate.Remove(m_changeValueEvent, value);
			}
		}
		
		public bool on {
			get {
				return m_on;
			}
			// Every assignment raises the event, including one that repeats the current value.
			set {
				m_on = value;
				m_image.selectedKey = value ? "on" : "off";
				m_changeValueEvent(value);
			}
		}
		
		private void Start() {
			
			m_button.OnClickAsObservable().Subscribe(_ => {
				
				on = !on;
			});
		}
	}
}
