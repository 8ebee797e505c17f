/*
 * Wraps the battlefield enter button so that its enabled state and its on/off image always change
 * together. onClick passes straight through to the inner Button.
 */
namespace Brirezo.Views.BattlefieldTop
{
    using Brirezo.Components.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattlefieldEnterButton : MonoBehaviour
    {
        [SerializeField] private Button _button = null;
        [SerializeField] private ImageSelector _imageSelector = null;

        public Button.ButtonClickedEvent onClick {
            get { return _button.onClick; }
            set { _button.onClick = value; }
        }

        public bool interactable {
            get { return _button.interactable; }
            set {
                _button.interactable = value;
                // The image selector must contain the keys "on" and "off".
                _imageSelector.selectedKey = value ? "on" : "off";
            }
        }
    }
}
