/*
 * Keeps a group of toggle buttons in which the selected one is disabled and set to the "on" image
 * key while the rest are set to "off". Each button's click selects its configured key, and
 * selectedJob reads or sets that key as an integer.
 */
using System;
using System.Collections.Generic;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Item {
	public class AbilityFilterSelectPanel : MonoBehaviour {

		[Serializable]
		public class KeyValuePair {
			public string key;
			public Button button;
		}

		[SerializeField]
		private KeyValuePair[] _selections = new KeyValuePair[0];
		private string _selectedKey = string.Empty;

		public int selectedJob {
			get {
				// int.Parse throws on the initial empty key or on non-integer text, so read this
				// only after an integer key has been selected.
				return int.Parse(_selectedKey);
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

		private void Select(int job) {
			Select(job.ToString());
		}

		/// <summary>
		/// Every entry is compared. A key that matches none leaves all buttons off but is still
		/// stored.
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
