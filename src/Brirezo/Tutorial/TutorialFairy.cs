/*
 * Shows the tutorial fairy's face and speech text, and starts inactive. Awake builds a
 * key-to-sprite map from the inspector pairs, where a duplicate key makes Add throw. Setting
 * faceName to an unknown key throws KeyNotFoundException.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Brirezo.Tutorial
{
    public class TutorialFairy : MonoBehaviour
    {
        [SerializeField]
        private Image _fairyImage;
        [SerializeField]
        private Text _message;
        [SerializeField]
        private KeySpritePair[] _fairySprites;

        private Dictionary<string, Sprite> _fairySpriteMap = new Dictionary<string, Sprite>();
        [System.Serializable]
        public class KeySpritePair
        {
            public string key;
            public Sprite sprite;
        }

        void Awake ()
        {
            this.gameObject.SetActive (false);

            foreach (var keySpritePair in _fairySprites)
            {
                _fairySpriteMap.Add (keySpritePair.key, keySpritePair.sprite);
            }
        }

        public string faceName {
            set { _fairyImage.sprite = _fairySpriteMap [value]; }
        }

        public string message {
            set { _message.text = value; }
        }
    }
}
