/*
 * Blocks further input for a short time after each interactable Button or Toggle click by opening
 * the ModalService ray guard and closing it from a coroutine once guardTime seconds have passed.
 * The coroutine is stopped and started by name, so each click cancels the pending close before
 * starting a new one. OnDestroy closes the guard in case the object dies mid-wait.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using Brirezo.Services;

namespace Brirezo.Components
{
	[DisallowMultipleComponent]
	public class ButtonSafety : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Elapsed seconds, reset to 0 only when a wait finishes, so a restarted coroutine resumes
		/// from the time already counted.
		/// </summary>
		float m_timer = 0.0f;

		float guardTime = 0.2f;

		#region IPointerClickHandler

		public void OnPointerClick(
			PointerEventData eventData)
		{
			if(CheckClick() == false){ return; }

			if(guardTime >= 0) {
				Or.DI.Container.Get<ModalService>().OpenRayGuard();
				StopCoroutine("waitingClose");
				StartCoroutine("waitingClose");
			}
		}

		void OnDestroy() 
		{
			Or.DI.Container.Get<ModalService>().CloseRayGuard(true);
		}

		IEnumerator waitingClose() 
		{
			if(guardTime <= 0) {
				m_timer = 0;
				yield break;
			}

			var isWaiting = true;
			
			while(isWaiting)
			{
				m_timer += Time.deltaTime;
				
				if(m_timer >= guardTime)
				{
					isWaiting = false;
				}
				
				yield return null;
			}
			
			m_timer = 0;
			Or.DI.Container.Get<ModalService>().CloseRayGuard(true);
			yield break;
		}
		#endregion IPointerClickHandler

		#region private

		bool CheckClick()
		{
			var button = GetComponent<UnityEngine.UI.Button>();
			
			var toggle = GetComponent<UnityEngine.UI.Toggle>();

			if(button == null && toggle == null){ return false; }

			if(button != null)
			{
				return button.interactable;
			}
			else
			{
				return toggle.interactable;
			}
		}

		#endregion private
	}
}
