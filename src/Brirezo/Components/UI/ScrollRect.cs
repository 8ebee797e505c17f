/*
 * Adds a saved content position to the UI ScrollRect. The position is captured in Awake or by
 * SavePosition, and ResetPosition restores it after stopping any scroll inertia.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  public class ScrollRect : UnityEngine.UI.ScrollRect
  {
    Vector3 _startPosition = Vector3.zero;

    protected override void Awake()
    {
      this.SavePosition();
    }

    public void SavePosition()
    {
      if (content != null) {
        _startPosition = content.transform.localPosition;
      }
    }

    public void ResetPosition()
    {
      StopMovement();
      if (content != null) {
        content.transform.localPosition = _startPosition;
      }
    }
  }
}
