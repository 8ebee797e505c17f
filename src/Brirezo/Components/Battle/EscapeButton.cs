/*
 * Handles a one-shot escape press. A click shrinks the image to 80% and disables the button before
 * raising ClickEvent, and no further click is accepted until Reset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(Button))]
	public class EscapeButton : MonoBehaviour
	{
		[SerializeField]private Button m_button;
		[SerializeField]private Image m_image;

		public event Action ClickEvent = delegate {};

		void Start()
		{
			m_button.OnClickAsObservable().
			Subscribe(_ => 
			{
				m_image.transform.localScale = new Vector2(0.8f, 0.8f);
				m_button.interactable = false;
				ClickEvent();
			});
		}

		public void Reset()
		{
			m_image.transform.localScale = new Vector2(1f, 1f);
			m_button.interactable = true;
		}
	}
}
