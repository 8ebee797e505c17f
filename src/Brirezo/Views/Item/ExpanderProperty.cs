/*
 * Stat row for expanders: caption picks an image by key through an ImageSelector, and value is
 * plain text, so any formatting such as the +5 that ExpanderDetailPanel builds comes in with the
 * string.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
    public class ExpanderProperty : MonoBehaviour
    {
        [SerializeField]
        private ImageSelector _captionImageSelector;

        [SerializeField]
        private Text _valueText;

        public string caption
        {
            get
            {
                return _captionImageSelector.selectedKey;
            }
            set
            {
                _captionImageSelector.selectedKey = value;
            }
        }
        public string value
        {
            get
            {
                return _valueText.text;
            }
            set
            {
                _valueText.text = value;
            }
        }
    }
}
