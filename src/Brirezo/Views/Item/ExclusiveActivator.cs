/*
 * Turns on each GameObject whose key equals the current activation key and turns off the rest.
 * Awake applies the key set in the inspector, and Activate stores a new key and applies it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Item
{
    public class ExclusiveActivator : MonoBehaviour
    {
        [Serializable]
        public class KeyValuePair
        {
            public string key;
            public GameObject value;
        }
        [SerializeField]
        private string _activationKey;

        [SerializeField]
        private KeyValuePair[] _activities = new KeyValuePair[0];    //初期化

        public string activationKey
        {
            get
            {
                return _activationKey;
            }
        }
        private void Awake()
        {
            UpdateActivity();
        }

        public void Activate(string key)
        {
            _activationKey = key;
            UpdateActivity();
        }

        void UpdateActivity()
        {
            foreach (var keyValue in _activities)
            {
                // Several pairs with the same key are active together, and a key matching no pair
                // turns every object off.
                keyValue.value.SetActive(keyValue.key == _activationKey);
            }
        }
    }
}
