/*
 * Scales the assigned LWFPlayer up to size while the pointer is pressed on this object, and back
 * to 1 on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Or.UI;

namespace Brirezo.Components.UI
{
  public class LWFButtonScaler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    public LWFPlayer player;
    public float size = 1.2f;

    public void OnPointerDown(PointerEventData eventData)
    {
      player.GetComponent<Or.UI.LWFPlayer>().ScaleTo(size, size);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      player.GetComponent<Or.UI.LWFPlayer>().ScaleTo(1f, 1f);
    }
  }
}
