/*
 * Base MonoBehaviour for UI screens. Awake makes sure a SortingElement exists and applies the
 * serialized sorting layer. OnDestroy asks ModalService to close the view and then notifies
 * RemoveEvent subscribers once. Hide moves the object to the "Ignore" layer and back to its saved
 * layer. Overrides of the virtual lifecycle methods skip these steps unless they call the base
 * version.
 */
using System;
using UnityEngine;
using Or;
using Or.DI;
using Or.Display;
using Brirezo.Core;

namespace Brirezo.Core {
	[RequireComponent(typeof(Or.UI.ScreenLayer), typeof(SortingElement))]
	public class View : MonoBehaviour {
		public delegate void OnRemove();
		public event OnRemove RemoveEvent;


		protected virtual void Awake () {
			SortingElement element = GetComponent<SortingElement>();
			if (null == element) {
				element = gameObject.AddComponent<SortingElement>();
			}
			// An empty m_sortingLayer leaves the element's current layer untouched; the serialized
			// default is "UI".
			if (!string.IsNullOrEmpty(m_sortingLayer)) {
				element.sortingLayerName = m_sortingLayer;
			}
		}

		protected virtual void Start () {}

		protected virtual void OnDestroy () {
			var modalService = Container.Get<Brirezo.Services.ModalService>();
			modalService.ClosePopupView (this);
			if (null != RemoveEvent) {
				RemoveEvent();
			}
			// Clearing the event releases every subscriber after its single notification.
			RemoveEvent = null; 
		}

		#region inspecter

		private void OnDrawGizmos () {
			var rt = transform as RectTransform; 
			if (null == rt) { return; }
			Gizmos.color = Color.red;

			// Half sizes center the outline on the transform position. A sizeDelta of 200x100 puts
			// the edges 100 left and right and 50 above and below, at z 0.
			float w = rt.sizeDelta.x * 0.5f; 
			float h = rt.sizeDelta.y * 0.5f;

			Gizmos.DrawLine(
				new Vector3(transform.position.x - w, transform.position.y + h, 0.0f),
				new Vector3(transform.position.x + w, transform.position.y + h, 0.0f)
				);
			Gizmos.DrawLine(
				new Vector3(transform.position.x - w, transform.position.y - h, 0.0f),
				new Vector3(transform.position.x + w, transform.position.y - h, 0.0f)
				);
			Gizmos.DrawLine(
				new Vector3(transform.position.x - w, transform.position.y + h, 0.0f),
				new Vector3(transform.position.x - w, transform.position.y - h, 0.0f)
				);
			Gizmos.DrawLine(
				new Vector3(transform.position.x + w, transform.position.y + h, 0.0f),
				new Vector3(transform.position.x + w, transform.position.y - h, 0.0f)
				);

		}

		#endregion

		#region properties

		[SerializeField]
		protected string m_sortingLayer = "UI";

		#endregion

		#region fields

		private const string HIDE_LAYER = "Ignore";
		private bool m_hide = false;
		private int m_layer = -1;

		#endregion

		#region public methods

		public void Hide (bool hide) {
			// Repeating the current state returns early, so a second Hide(true) cannot overwrite
			// the saved layer with the hide layer.
			if (hide == m_hide) { return; }
			if (hide) {
				m_layer = gameObject.layer;
				gameObject.layer = LayerMask.NameToLayer(HIDE_LAYER);
			} else {
				gameObject.layer = m_layer;
			}
			m_hide = hide;
		}

		public T GetAction<T>() where T : Action {
			var action = GetComponent<T>();
			return action;
		}

		public Action action { get { return GetComponent<Action>(); }}
		#endregion
	}
}
