/*
 * Extends the UI Image so raycasts can be switched off with isRaycast, or tested against a
 * Collider2D shape instead of the image rect. In play mode, Start disables an enabled collider and
 * remembers it. IsRaycastLocationValid enables that collider only around its OverlapPoint test.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  [AddComponentMenu("Brirezo/UI/Image")]
  public class Image : UnityEngine.UI.Image
  {
    [SerializeField]
    public bool isRaycast = true;

    /// <summary>
    /// Set in Start when an enabled Collider2D was found; it marks that collider as the hit shape.
    /// </summary>
    bool isColliderEnabled;

    protected override void Start()
    {
      // In the editor outside play mode, the collider is left as it is.
      if (!Application.isPlaying) {
        return;
      }
      Collider2D collider = GetComponent<Collider2D>();
      if (collider && collider.enabled) {
        // Image と Collider 両方付けるのは無駄なので
        // もし Collider が付いていたら有効にしておいて、
        // UIのあたり判定は Collider に置き換える
        isColliderEnabled = true;
        GetComponent<Collider2D>().enabled = false;
      }
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
      if (!isRaycast) {
        return false;
      }

      Collider2D collider = GetComponent<Collider2D>();
      if (collider && isColliderEnabled) {
        collider.enabled = true;

        // With no event camera, the screen point is used unchanged as the world point.
        Vector3 p = eventCamera
          ? eventCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0))
          : new Vector3(screenPoint.x, screenPoint.y, 0);
        bool result = collider.OverlapPoint(new Vector2(p.x, p.y));

        // Disabled again right away so the collider stays off outside this test.
        collider.enabled = false;

        return result;
      }
      return base.IsRaycastLocationValid(screenPoint, eventCamera);
    }
  }
}
