/*
 * Keeps a single-choice group of job filter buttons. Each button's key is a job id written as a
 * decimal string. Awake wires every button to Select. Select highlights the matching button, makes
 * it non-interactable, and stores its key, which selectedJob parses back to an int.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
	public class JobFilterSelectPanel : MonoBehaviour
	{
		[Serializable]
		public class KeyValuePair {
			public string key;
			public Button button;
		}

		[SerializeField]
		private KeyValuePair[] _selections = new KeyValuePair[0];
		private string _selectedKey = string.Empty;

		public int selectedJob {
			// Reading this before any Select call parses the empty initial key, and int.Parse
			// throws a FormatException. Every button key must be an integer string.
			get { return int.Parse (_selectedKey);}
			set{ Select (value); }
		}

		private void Awake()
		{
			foreach (var selection in _selections) {
				SetClickEventToSelection (selection);
			}
		}

		private void SetClickEventToSelection(KeyValuePair selection)
		{
			selection.button.onClick.AddListener(() => {OnClick(selection.key); });
		}

		private void OnClick(string key)
		{
			Select (key);
		}
		private void Select(int job)
		{
			Select (job.ToString());
		}
		private void Select(string key)
		{
			foreach (var selection in _selections) {
				// Keys are compared as strings, so a job set as 3 only matches a button whose key
				// is exactly "3".
				bool selected = (selection.key == key);
				selection.button.interactable = !selected;
				selection.button.GetComponent<Brirezo.Components.UI.ImageSelector> ().selectedKey = (selected) ? "on" : "off";
			}
			// The key is stored even when no button has it, and then every button shows "off".
			_selectedKey = key;
		}
	}
}
