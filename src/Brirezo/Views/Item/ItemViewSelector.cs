/*
 * Drives a row of keyed buttons that choose between item views and reports each choice through
 * ChangedEvent. In selection mode every button gets a click listener, and the button whose key
 * matches the stored key is shown as selected. Otherwise the given key is reported at once and
 * every button with another key is hidden. A click only raises the event. The caller marks the new
 * choice by calling SetSelectedToButton(string), which also stores the key.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
	public class ItemViewSelector : MonoBehaviour
	{
		[Serializable]
		public class KeyValuePair {
			public string key;
			public Button button;
		}

	    [SerializeField]
	    private KeyValuePair[] _selections = new KeyValuePair[0];
		[SerializeField]
		private string _selectedKey = string.Empty;

		public event System.Action<string> ChangedEvent;



		public void ItemButtonInit(bool _isModeSelection, string _key = "")
		{
			// Every call in selection mode adds one more click listener to each button, so a click
			// then raises ChangedEvent once per call made.
			if (_isModeSelection) {
				foreach (var selection in _selections) {
					SetClickEventToSelection(selection);
					SetSelectedToButton (selection.button, selection.key == _selectedKey);
				}
			} else {
				// The event is raised before the other buttons are hidden. It fires even if no
				// button has this key, and in that case every button is hidden.
				OnChanged (_key);
				foreach (var selection in _selections) {
					if (selection.key != _key) {
						selection.button.gameObject.SetActive (false);
					}
				}
			}
		}


		public string selectedKey {
		    get { return _selectedKey; }
		}

		private void SetClickEventToSelection(KeyValuePair selection)
		{
			selection.button.onClick.AddListener(() => {OnClick(selection.key); });
		}

		private void OnClick(string key)
		{
			OnChanged(key);
		}

		private void SetSelectedToButton(Button button, bool selected)
		{
			// The selected button is made non-interactable so it cannot be clicked again, and its
			// ImageSelector switches to the "on" image.
			button.interactable = !selected;
			button.GetComponent<Brirezo.Components.UI.ImageSelector> ().selectedKey = (selected) ? "on" : "off";
		}

		public void SetSelectedToButton(string key)
		{
			foreach (var selection in _selections) {
				SetSelectedToButton(selection.button, selection.key == key);
			}
			// The key is stored even when no button matches it. In that case every button is shown
			// as "off".
			_selectedKey = key;
		}

		private void OnChanged(string key)
		{
			if (ChangedEvent != null) {
				ChangedEvent(key);
			}
		}
	}
}
