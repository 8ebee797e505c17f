/*
 * A single-choice selector over level buttons keyed by strings. Clicking a button, or setting
 * selectedKey or selectedLevel, marks that button selected, clears the others and raises
 * ChangedEvent with the key. Selecting the key that is already selected does nothing.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views.BattlefieldMap;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Brirezo.Types;
using System;

namespace Brirezo.Views.BattlefieldTop {
	public class AreaLevelSelector : MonoBehaviour {
		
		[System.Serializable]
		public class KeyValuePair {
			public string key;
			public AreaLevelButton button;

		}
		
		[SerializeField]
		private KeyValuePair[] _selections = new KeyValuePair[0];

		[SerializeField]
		private string _selectedKey = string.Empty;

		/// <summary>
		/// Write-only. A button is interactable when its key, parsed as an int, is no greater than
		/// the value; int.Parse throws on a non-numeric key. For example, maxLevel = 2 with keys 1,
		/// 2 and 3 disables only 3.
		/// </summary>
		public int maxLevel {
			set {
				foreach (var s in _selections) {
					s.button.interactable = (int.Parse(s.key) <= value);
				}
			}
		}
		
		/// <summary>
		/// Returns 0 when the key is empty or not a number, because TryParse sets num to 0 on
		/// failure.
		/// </summary>
		public int selectedLevel {
			get {
				var num = 0;
				int.TryParse(selectedKey, out num);
				return num;
			}
			set {
				selectedKey = value.ToString();
			}
		}
		
		public string selectedKey {
			get {
				return _selectedKey;
			}
			set {
				Select(value);
			}
		}
		
		private System.Action<string> m_changedEvent;

		public event System.Action<string> ChangedEvent
		{
			add
			{
				m_changedEvent = (System.Action<string>) Delegate.Combine(m_changedEvent, value);
			}
			remove
			{
				m_changedEvent = (System.Action<string>) Delegate.Remove(m_changedEvent, value);
			}
		}
		
		/// <summary>
		/// Applies the serialized _selectedKey to the buttons without raising ChangedEvent.
		/// </summary>
		private void Awake() {

			foreach (var s in _selections) {
				
				SetClickEventToSelection(s);
				SetSelectedToButton(s.button, (s.key == _selectedKey));
			}
		}
		
		private void SetClickEventToSelection(KeyValuePair selection) {
			
			selection.button.onClick.AddListener(() => {
				
				OnClick(selection.key);
			});
		}
		
		private void OnClick(string key) {
			
			Select(key);
		}

		/// <summary>
		/// A key that matches no button still becomes _selectedKey and leaves every button
		/// unselected.
		/// </summary>
		private void Select(string key) {
			
			if (_selectedKey == key) {
				return;
			}
			
			foreach (var s in _selections) {
				
				SetSelectedToButton(s.button, (s.key == key));
			}
			
			_selectedKey = key;

			OnChanged(key);
		}
		
		private void SetSelectedToButton(AreaLevelButton button, bool selected) {
		
			button.selected = selected;
		}

		private void OnChanged(string key) {
			
			// Checked for null because no handler is attached by default.
			if (m_changedEvent != null) {
				
				m_changedEvent(key);
			}
		}
	}
}
