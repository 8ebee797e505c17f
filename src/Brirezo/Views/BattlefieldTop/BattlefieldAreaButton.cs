/*
 * An area button for the battlefield top screen. interactable toggles the Button and switches its
 * image between the "on" and "off" keys. isNew shows the new icon only when it is set true while
 * the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components.UI;

namespace Brirezo.Views.BattlefieldTop {
	public class BattlefieldAreaButton : MonoBehaviour {
		
		[SerializeField]
		private Button _button;
		
		[SerializeField]
		private ImageSelector _imageSelector;
		
		[SerializeField]
		private GameObject _newIcon;
		
		public Button.ButtonClickedEvent onClick {
			get {
				return _button.onClick;
			}
			set {
				_button.onClick = value;
			}
		}
		
		public bool interactable {
			get {
				return _button.interactable;
			}
			set {
				_button.interactable = value;
				_imageSelector.selectedKey = value ? "on" : "off";
			}
		}
		
		public bool isNew {
			set {
				// Evaluated only at assignment, so a later change to interactable does not update
				// the icon; isNew must be set after interactable.
				_newIcon.SetActive(value && _button.interactable);
			}
		}
	}
}
