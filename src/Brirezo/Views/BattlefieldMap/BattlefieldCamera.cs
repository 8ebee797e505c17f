/*
 * Moves a 2D map camera from touch and mouse input every frame. A two-finger pinch zooms between
 * half and double the default size, a held primary mouse button drags the view, and otherwise the
 * camera eases toward a follow target. Any pinch or drag clears the target. isScrolling reports
 * whether the current drag has left a small dead zone.
 */
using Or.UI;
using UnityEngine;

namespace Brirezo.Views.BattlefieldMap
{

public class BattlefieldCamera : MonoBehaviour
{
  private const float CAMERA_SIZE = 297f;
  /// <summary>
  /// Every position write uses this fixed z, so the camera's depth never changes.
  /// </summary>
  private const float CAMERA_Z = -500f;
  public Transform target;
  public bool isScrolling { get; private set; }
  public float zoom {
    get { return cameraScaler.size; }
    set { cameraScaler.size = value; }
  }
  public Camera targetCamera
  {
    get {
      return
      m_targetCamera != null ? m_targetCamera :
      m_targetCamera = GetComponent<Camera>();
    }
  }
  public CameraScaler cameraScaler
  {
    get {
      return
      m_cameraScaler != null ? m_cameraScaler :
      m_cameraScaler = GetComponent<CameraScaler>();
    }
  }

  private Camera     m_targetCamera;
  private CameraScaler m_cameraScaler;
  private float      m_defaultSize;
  private float      m_maxZoom;
  private float      m_minZoom;
  private float      m_baseInterval;
  private float      m_baseZoom;
  private bool       m_isPinched;
  private bool       m_initLastPosition;
  private Vector2    m_lastPosition;

  void Start()
  {
    var defaultSize  = CAMERA_SIZE;
    m_defaultSize = defaultSize;
    m_maxZoom     = defaultSize * 2.0f;
    m_minZoom     = defaultSize / 2.0f;
  }

  void Update()
  {
    // m_isPinched stays set until all fingers lift, so lifting one finger after a pinch does not
    // turn the remaining touch into a drag.
    if (Input.touchCount == 2)
    {
      m_isPinched = true;
      target = null;
      DoZoomProcess();
      return;
    }
    else if (Input.touchCount == 0)
    {
      m_isPinched = false;
    }
    if (!m_isPinched && Input.GetMouseButton(0))
    {
      target = null;
      DoScrollProcess();
      return;
    }
    m_initLastPosition = false;
    isScrolling        = false;
    if (target != null)
    {
      DoTargetProcess();
    }
  }
  private void DoZoomProcess()
  {
    var interval = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
    // The frame either finger lands records the base distance and zoom; later frames scale zoom
    // inversely to the spread. Example: base zoom 297 and distance 200, now 400, gives 148.5,
    // which is exactly the minimum.
    if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
    {
      m_baseInterval = interval;
      m_baseZoom = zoom;
      return;
    }

    var result = m_baseZoom * m_baseInterval / interval;
    result = result > m_maxZoom ? m_maxZoom :
             result < m_minZoom ? m_minZoom :
             result;

    zoom = result;
  }
  void DoScrollProcess()
  {
    var mousePosition = (Vector2)targetCamera.ScreenToWorldPoint(Input.mousePosition);
    // The first drag frame only records the pointer's world position, so the view does not jump on
    // press.
    if (!m_initLastPosition)
    {
      m_initLastPosition = true;
      m_lastPosition = mousePosition;
      return;
    }
    // This 10 by 10 world-unit area is centred on the last pointer position; leaving it sets
    // isScrolling, which stays true until the button is released.
    var scrollAbsorbAreaSize = Vector2.one * 10f;
    var scrollAbsorbArea = new Rect(
      m_lastPosition - scrollAbsorbAreaSize * 0.5f,
      scrollAbsorbAreaSize
    );
    if (!scrollAbsorbArea.Contains(mousePosition))
    {
      isScrolling = true;
    }
    var diff = new Vector2(mousePosition.x - m_lastPosition.x, mousePosition.y - m_lastPosition.y);
    var currentPosition = (Vector2)transform.position;
    var nextPosition = new Vector2(currentPosition.x - diff.x, currentPosition.y - diff.y);
    transform.position = new Vector3(nextPosition.x, nextPosition.y, CAMERA_Z);
    // Recomputed after the move because the world point under the pointer shifts with the camera.
    m_lastPosition = (Vector2)targetCamera.ScreenToWorldPoint(Input.mousePosition);
  }
  void DoTargetProcess()
  {
    var targetPosition = target.position;
    // Each frame covers a quarter of the remaining distance; a target 100 units away is 75 away
    // after one frame.
    var position = Vector2.Lerp(transform.position, new Vector2(targetPosition.x, targetPosition.y), 0.25f);
    transform.position = new Vector3(position.x, position.y, CAMERA_Z);
  }
  public void LookAt(Vector3 position)
  {
    transform.position = new Vector3(position.x, position.y, CAMERA_Z);
  }
  public void ResetZoom()
  {
    zoom = m_defaultSize;
  }
}
}
