/*
 * Wraps a Button and a selection marker for one area level. onClick and interactable pass straight
 * through to the Button, and selected shows or hides the marker, playing its UILWFObject when
 * turned on.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components.UI;

namespace Brirezo.Views.BattlefieldTop {
	public class AreaLevelButton : MonoBehaviour {
		
		[SerializeField]
		private Button _button;
		
		[SerializeField]
		private GameObject _selectingObject;
		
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
			}
		}
		
		public bool selected {
			get {
				// Read from activeSelf, so it reflects the marker's own flag regardless of whether
				// its parents are active.
				return _selectingObject.activeSelf;
			}
			set {
				
				_selectingObject.SetActive(value);
				
				if (value) {
					_selectingObject.GetComponent<UILWFObject>().Play();
				}
			}
		}
	}
}
