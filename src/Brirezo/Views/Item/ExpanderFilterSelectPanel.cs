/*
 * A row of buttons with one key selected at a time: the selected button is made non-interactable
 * and its ImageSelector set to on, and the others are set to off. Clicking a button and assigning
 * selectedJobId both go through Select.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
    public class ExpanderFilterSelectPanel : MonoBehaviour
    {
        [System.Serializable]
        public class KeyValuePair
        {
            public string key;
            public Button button;
        }

        [SerializeField]
        public KeyValuePair[] _selections = new KeyValuePair[0];    //初期化

        private string _selectedKey = string.Empty;         //初期化

        /// <summary>
        /// Keys are numeric job ids: the setter turns the int into a string, and the getter parses
        /// the stored key back with int.Parse.
        /// </summary>
        public int selectedJobId
        {
            get
            {
                return int.Parse(_selectedKey);
            }
            set
            {
                Select(value);
            }
        }
        private void Awake()
        {
            foreach (var selection in _selections)
            {
                SetClickEventToSelection(selection);

            }
        }

        /// <summary>
        /// Each listener captures the pair it was registered with, so a click selects that pair's
        /// key.
        /// </summary>
        void SetClickEventToSelection(KeyValuePair selection)
        {
            selection.button.onClick.AddListener(() =>
            {
                OnClick(selection.key);
            });
        }

        void OnClick(string key)
        {
            Select(key);
        }

        void Select(int job)
        {
            Select(job.ToString());
        }
        /// <summary>
        /// A key matching no button sets every button to off and interactable, and is still stored.
        /// </summary>
        void Select(string key)
        {
            foreach (var selection in _selections)
            {
                var is_selected = (selection.key == key);
                selection.button.interactable = !is_selected;
                selection.button.GetComponent<ImageSelector>().selectedKey = is_selected ? "on" : "off";
            }
            _selectedKey = key;
        }
    }
}
