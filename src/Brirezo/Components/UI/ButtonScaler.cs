/*
 * Enlarges the object to size while a pointer is held down on it and returns it to scale 1 on
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Components.UI
{
	public class ButtonScaler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public float size = 1.2f;

		public void OnPointerDown(PointerEventData eventData) {
			transform.localScale = new Vector3(size,size);
		}
		
		public void OnPointerUp(PointerEventData eventData) {
			transform.localScale = new Vector3(1f,1f);
		}
	}
}
