/*
 * Pulses the logo's alpha between 0.5 and 1 in a half-second ping-pong loop, stopping any earlier
 * tween on the logo first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  public class ModalLoading : MonoBehaviour
  {
    public UnityEngine.UI.Image background;
    public UnityEngine.UI.Image logo;

    void Start()
    {
      iTween.Stop(logo.gameObject);
      logo.color = new Color(1f, 1f, 1f, 0.5f);
      iTween.ColorTo(logo.gameObject,
          iTween.Hash(
            "time", 0.5f, "a", 1.0f,
            "looptype", iTween.LoopType.pingPong
          )
        );
    }
  }
}
