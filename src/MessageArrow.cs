/*
 * Bobs the first RectTransform found on this object or its children up and down using a coroutine.
 * Init records the rest position and starts the loop. Move restarts the loop after
 * IconMoveFinalize has cleared isAnimation. Each cycle waits LimitTime seconds, then rises with a
 * speed that is multiplied by MovePowRate every frame, reverses at MoveLimit and comes back to
 * rest, where the wait starts again.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;


public class MessageArrow : MonoBehaviour
{
  bool isAnimation;
  RectTransform m_IconsRectT;
  Vector3 m_IconsDefault;
  Coroutine m_IconMoveCoroutine;

  public float LimitTime = 0.25f;
  public float MoveLimit = 3.5f;
  public float MovePow = 5.0f;
  public float MovePowRate = 1.75f;
  public float MovePowLimit = 15.0f;
  public float Moverate = 1.5f;

  /// <summary>
  /// 使うやつ
  /// </summary>
  public void Init(bool _isAnimation = true)
  {
    m_IconsRectT = GetComponentInChildren<RectTransform>();

    m_IconsDefault = m_IconsRectT.anchoredPosition3D;
    isAnimation = _isAnimation;

    IconMoveInit();

  }


  /// <summary>
  /// アイコンの動作処理
  /// </summary>
  void IconMoveInit()
  {
    if (m_IconMoveCoroutine != null) StopCoroutine(m_IconMoveCoroutine);
    m_IconMoveCoroutine = StartCoroutine(IconMove());
  }


  /// <summary>
  /// 三角形の矢印アニメ
  /// </summary>
  IEnumerator IconMove()
  {
    float Move = 0;
    float waitTimer = 0;
    // The loop ends once isAnimation turns false, and the coroutine then finishes on its own.
    while (isAnimation)
    {
      waitTimer += Time.deltaTime;

      if (waitTimer >= LimitTime)
      {
        waitTimer = LimitTime;

        // MovePow is changed in place, so it carries state across cycles and across calls to Move.
        // With the defaults, it adds 5 * deltaTime, grows 1.75 times per frame until capped at 15,
        // and flips sign at 3.5 so the icon heads back down. At 0, the speed restarts at
        // MoveLimit's value.
        Move += MovePow * Time.deltaTime;
        MovePow *= MovePowRate;

        if (MovePow > MovePowLimit) MovePow = MovePowLimit;

        if (Move > MoveLimit)
        {
          Move = MoveLimit;
          MovePow *= -1;
        }
        else if (Move < 0.0f)
        {
          Move = 0.0f;
          MovePow = MoveLimit;
          waitTimer = 0.0f;
        }

        // The offset is Move * Moverate, so with the defaults the icon rises at most 3.5 * 1.5 =
        // 5.25 units above rest.
        m_IconsRectT.anchoredPosition3D = new Vector3(m_IconsDefault.x, m_IconsDefault.y + (Move * Moverate), m_IconsDefault.z);
      }

      yield return null;
    }

    IconMoveFinalize();

    yield break;
  }

  /// <summary>
  /// 部分的に更新を止めるやつ
  /// </summary>
  public void IconMoveFinalize()
  {
    isAnimation = false;
    StopCoroutine(IconMove());
  }

  public void Move() { isAnimation = true; IconMoveInit(); }
}
