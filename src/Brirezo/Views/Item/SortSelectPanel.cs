/*
 * Builds one SortSelectButton per serialized key and caption in Awake and keeps at most one of
 * them selected. When any button raises its event, every other button is unselected and that key
 * becomes selectedKey.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brirezo.Views.Item
{
	using Sprite = UnityEngine.Sprite;

	public class SortSelectPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject _buttonsLayout;
		[SerializeField]
		private GameObject SortSelectButton;

		[SerializeField]
		private KeyValuePair[] _selections = new KeyValuePair[0];

		private Dictionary<string, SortSelectButton> _buttons = new Dictionary<string, SortSelectButton>();


		private string _selectedKey = string.Empty;
		public  string selectedKey
		{
			get { return _selectedKey; }
			// The setter goes through the button, so the same event path updates _selectedKey. An
			// unknown key throws KeyNotFoundException, and setting the key that is already
			// selected changes nothing.
			set { _buttons[value].Select(); }
		}

		void Awake()
		{
			foreach (var pair in _selections)
			{
				EntryButton(pair.key, pair.caption);
			}
		}

		private void EntryButton(string key, Sprite caption)
		{

			var button = Instantiate(this.SortSelectButton).GetComponent<SortSelectButton>();
			button.gameObject.transform.SetParent(_buttonsLayout.transform);
			button.caption = caption;
			button.SelectedEvent += () => OnSelected(key);
			// A duplicate key in _selections makes Dictionary.Add throw.
			_buttons.Add(key, button);
		}

		private void OnSelected(string key)
		{
			foreach (KeyValuePair<string, SortSelectButton> pair in _buttons)
			{
				if (pair.Key != key)
				{
					pair.Value.Unselect();
				}
			}

			_selectedKey = key;
		}

		[System.Serializable]
		public class KeyValuePair
		{
			public string key;
			public Sprite caption;
		}
	}
}
