/*
 * Shows or hides a scroll hint arrow based on the content height. Update records the height,
 * treats content up to 95% of BaseSize as not scrollable, and shows the arrow the first time the
 * content grows past that. OnScroll hides the arrow once the content position is within 30 units
 * of the end. Both act only while the arrow's rotation reads 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  public class ScrollRectArrow : MonoBehaviour
  {
    public ArrowSprite Arrow;
    public RectTransform ContentRectT;

    public float BaseSize = 480f;
    float contentSizeY;
    bool isFirstUpdate = true;

    public void ArrowInit()
    {
      if (Arrow != null) Arrow.Init();
    }
    public void ArrowHide(bool _isEnable)
    {
      if (Arrow != null) Arrow.setEnable(_isEnable);
    }

    public void OnScroll()
    {
      if ((int)Arrow.getRotate() == 0)
      {
        if (ContentRectT.sizeDelta.y > BaseSize * 0.95f)
        {
          // Example: with BaseSize 480 and a content height of 1000, the arrow hides once the
          // anchored y reaches 490.
          if ((ContentRectT.anchoredPosition3D.y + 30) >= (contentSizeY - BaseSize)) ArrowHide(false);
          else ArrowHide(true);
        }
        else
        {
          ArrowHide(false);
          // Re-arms the first-update flag so Update shows the arrow again once the content becomes
          // tall enough.
          if (!isFirstUpdate) isFirstUpdate = true;
        }
      }
    }

    void Update()
    {
      if ((int)Arrow.getRotate() == 0)
      {
        Vector2 nowSizeDelta = ContentRectT.sizeDelta;

        if (nowSizeDelta.y > BaseSize * 0.95f)
        {
          contentSizeY = ContentRectT.sizeDelta.y;
          if (isFirstUpdate)
          {
            isFirstUpdate = false;
            ArrowHide(true);
          }
        }
        else
        {
          contentSizeY = BaseSize;
          ArrowHide(false);
        }
      }
    }
  }
}
