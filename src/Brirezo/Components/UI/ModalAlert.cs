/*
 * Holds references to a modal alert's background, caption, message and button for other code to
 * fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  public class ModalAlert : MonoBehaviour
  {
    public UnityEngine.UI.Image background;
    public Text caption;
    public Text message;
    public Button button;
  }
}
