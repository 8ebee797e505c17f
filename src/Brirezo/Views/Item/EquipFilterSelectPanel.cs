/*
 * Uses the same toggle pattern as the ability filter but keyed by string. Clicking a button
 * selects its key, which disables that button, sets its ImageSelector to "on" and sets every other
 * button to "off".
 */
using System;
using System.Collections.Generic;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Item {
	public class EquipFilterSelectPanel : MonoBehaviour {

		[Serializable]
		public class KeyValuePair {
			public string key;
			public Button button;
		}

		[SerializeField]
		private KeyValuePair[] _selections = new KeyValuePair[0];
		private string _selectedKey = string.Empty;

		public string selectedEquipType {
			get {
				// Returns the empty string until a key has been selected.
				return _selectedKey;
			}
			set {
				Select(value);
			}
		}

		private void Awake() {
			foreach (var selection in _selections) {
				SetClickEventToSelection(selection);
			}
		}

		private void SetClickEventToSelection(KeyValuePair selection) {
			selection.button.onClick.AddListener(() => OnClick(selection.key));
		}

		private void OnClick(string key) {
			Select(key);
		}

		/// <summary>
		/// A key that matches no entry turns every button off and is still returned by
		/// selectedEquipType.
		/// </summary>
		private void Select(string key) {
			foreach(var selection in _selections) {
				var selected = (selection.key == key);
				selection.button.interactable = !selected;
				selection.button.GetComponent<ImageSelector>().selectedKey = (selected) ? "on" : "off";
			}
			_selectedKey = key;
		}
	}
}
