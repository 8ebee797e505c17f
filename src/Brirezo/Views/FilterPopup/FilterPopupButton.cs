/*
 * Filter popup button that keeps its state string and two sprites in serialized fields and pushes
 * them to its child UI elements. Each property setter calls Validate, and OnValidate does the same
 * in the editor, so the visuals follow both code and inspector changes.
 */
using Or.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Brirezo.Views.FilterPopup {
	[RequireComponent(typeof(Button))]
	public class FilterPopupButton : MonoBehaviour {
		public Button buttonUI;
		public StateImage stateImageUI;
		public Image iconUI;
		public Image labelUI;
		[SerializeField]
		private string m_state;
		[SerializeField]
		private Sprite m_iconSprite;
		[SerializeField]
		private Sprite m_labelSprite;

		public string state {
			get {
				return m_state;
			}
			set {
				m_state = value;
				Validate();
			}
		}

		public Sprite iconSprite {
			get {
				return m_iconSprite;
			}
			set {
				m_iconSprite = value;
				Validate();
			}
		}

		public Sprite labelSprite {
			get {
				return m_labelSprite;
			}
			set {
				m_labelSprite = value;
				Validate();
			}
		}

		/// <summary>
		/// Unassigned child elements are skipped.
		/// </summary>
		public void Validate() {
			if (stateImageUI != null) {
				stateImageUI.state = m_state;
			}
			if (iconUI != null) {
				iconUI.sprite = m_iconSprite;
			}
			if (labelUI != null) {
				labelUI.sprite = m_labelSprite;
			}
		}
		private void OnValidate() {
			Validate();
		}
	}
}
