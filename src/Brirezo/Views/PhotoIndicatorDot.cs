/*
 * Maps a dot's selected state to the ImageSelector key, "on" or "off"; any other key reads as
 * unselected.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class PhotoIndicatorDot : MonoBehaviour
    {
        [SerializeField] ImageSelector _imageSelector;

        public bool selected 
        { 
            get { return _imageSelector.selectedKey == "on"; }
            set { _imageSelector.selectedKey = (value) ? "on" : "off"; }
        }
    }
}
