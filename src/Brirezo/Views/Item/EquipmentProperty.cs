/*
 * One stat row: caption picks an image by key through an ImageSelector, and value is shown through
 * a NumericText; both properties read and write those components directly and keep no state of
 * their own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Components;

namespace Brirezo.Views.Item
{
    public class EquipmentProperty : MonoBehaviour
    {
        [SerializeField]
        private ImageSelector _captionImageSelector;

        [SerializeField]
        private NumericText _valueNumericText;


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
        public int value
        {
            get
            {
                return _valueNumericText.number;
            }
            set
            {
                _valueNumericText.number = value;
            }
        }
    }
}
