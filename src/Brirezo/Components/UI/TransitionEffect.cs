/*
 * Fades a full-screen background to opaque black and back while a loading modal is open, as two
 * coroutines that callers yield on. In fades alpha from 0 to 1 over 0.5 seconds and opens the
 * loading modal. Out closes the modal first and then fades from 1 to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;
using System.Collections;

namespace Brirezo.Components.UI
{
	public class TransitionEffect : MonoBehaviour
	{	
		private const float FADETIME = 0.5f;
		
		public Image background;

		void Start()
		{
			// Starts transparent so nothing is covered before In runs.
			background.color = new Color(0f,0f,0f,0f);
		}

		public IEnumerator In()
		{
			background.color = new Color(0f,0f,0f,0f);
			iTween.ColorTo(background.gameObject, iTween.Hash( "time", 0.5f, "a", 1f));
			
			ModalService modal = Or.DI.Container.Get<ModalService>();
			modal.OpenLoading(transform);
			
			// Waits the same 0.5 seconds as the tween, so the caller resumes after the fade has
			// finished.
			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator Out()
		{
			ModalService modal = Or.DI.Container.Get<ModalService>();
			modal.CloseLoading();
			
			background.color = new Color(0f,0f,0f,1f);
			iTween.ColorTo(background.gameObject, iTween.Hash( "time", 0.5f, "a", 0f));

			yield return new WaitForSeconds(0.5f);
		}
	}
}
