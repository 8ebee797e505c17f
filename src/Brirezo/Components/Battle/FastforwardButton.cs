/*
 * Toggles an on/off state on each click. The on setter swaps the image and raises
 * ChangeValueEvent, while off() resets the state and the image without raising it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using UniRx;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(Button))]
	public class FastforwardButton : MonoBehaviour
	{
		public event Action<bool> ChangeValueEvent = delegate {};

		[SerializeField]private Button m_button;
		[SerializeField]private ImageSelector m_image;

		private bool m_on;
		public bool on
		{
			get{return m_on;}
			set
			{
				m_on = value;
				m_image.selectedKey = value ? "on" : "off";
				ChangeValueEvent(value);
			}
		}

		public void off()
		{
			m_on = false;
			m_image.selectedKey = "off";
		}

		void Start()
		{
			m_button.OnClickAsObservable().
			Subscribe(_ => 
			{
				on = !on;
			});
		}
	}
}
