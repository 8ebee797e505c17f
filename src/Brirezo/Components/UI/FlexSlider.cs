/*
 * Pages a content object horizontally in steps of slideWidth, moved either by pointer drags or by
 * Next, Previous and SlideTo. During a drag, CalculateSlide moves content live. On release,
 * OnEndDrag picks a neighbouring index if the drag passed slideLimen, and StartSlideTo tweens
 * content with iTween to _position.x - slideWidth * index. OnSlideAnimationComplete is called by
 * iTween or directly to cut a tween short; it snaps the final x, commits _nextIndex to
 * _currentIndex and raises ChangedEvent. The page index grows to the left, so index 2 puts content
 * two slide widths left of its starting x.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace Brirezo.Components.UI
{
  [RequireComponent(typeof(Mask), typeof(Image))]
  public class FlexSlider: MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
  {
    /// <summary>
    /// Object that is moved; Awake falls back to this slider's own object when none is assigned.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Horizontal drag distance, in the press camera's world units, that is needed at release to
    /// step one page; a shorter drag springs back to the current page.
    /// </summary>
    public float  slideLimen     = 100f;
    /// <summary>
    /// Width of one page; zero makes Awake take it from this object's RectTransform rect width.
    /// </summary>
    public float  slideWidth     = 0f;
    public float  animationTime  = 0.4f;

    /// <summary>
    /// Inclusive bounds for the page index. Drags and SlideTo never settle outside them, and Next
    /// and Previous do nothing past them.
    /// </summary>
    public int    indexRangeMin  = int.MinValue;
    public int    indexRangeMax  = int.MaxValue;

    /// <summary>
    /// Pointer position at drag start, compared with the current pointer to get the drag distance.
    /// </summary>
    Vector2 _dragOrigin;
    /// <summary>
    /// Content position captured in Awake; page index i sits at x = _position.x - slideWidth * i.
    /// </summary>
    Vector2 _position;
    int _currentIndex;
    int _previousIndex;
    /// <summary>
    /// Target index of the running or last tween, committed to _currentIndex when the animation
    /// completes.
    /// </summary>
    int _nextIndex;

    bool _isAnimating;

    public event Action<FlexSlider> ChangedEvent;

    void Awake()
    {
      if (content == null) {
        content = gameObject;
      }
      _position = content.GetComponent<Transform>().position;
      if (slideWidth == 0) {
        slideWidth = GetComponent<RectTransform>().rect.width;
      }
    }

    public void OnBeginDrag(PointerEventData e)
    {
      // アニメーション中の場合はアニメーションを終了する
      this.OnSlideAnimationComplete();

      _dragOrigin = this.GetPointerPosition(e);
    }

    public void OnDrag(PointerEventData e)
    {
      var position = content.GetComponent<Transform>().position;
      position.x = this.CalculateSlide(e);
      content.GetComponent<Transform>().position = position;
    }

    /// <summary>
    /// Returns the content x for the current drag. At a range edge, dragging outward is damped by
    /// tanh, so content moves at most a quarter slide width. Past one full slide width, the motion
    /// rubber-bands the same way from the neighbouring page. Example: slideWidth 400, index 0 and a
    /// drag of +500 with the minimum below 0 give _position.x + 400 + 100 * tanh(0.25), about
    /// _position.x + 424.5.
    /// </summary>
    float CalculateSlide(PointerEventData e)
    {
      var distance = this.GetPointerPosition(e) - _dragOrigin;

      if (distance.x > 0f && _currentIndex <= indexRangeMin) {
        return _position.x - slideWidth * _currentIndex +
          (slideWidth / 4f) * (float)Math.Tanh(distance.x / slideWidth);
      }

      if (distance.x < 0f && _currentIndex >= indexRangeMax) {
        return _position.x - slideWidth * _currentIndex +
          (slideWidth / 4f) * (float)Math.Tanh(distance.x / slideWidth);
      }

      if (distance.x > slideWidth) {
        return _position.x - slideWidth * (_currentIndex - 1) +
          (slideWidth / 4f) * (float)Math.Tanh((distance.x - slideWidth) / slideWidth);
      } else if (distance.x < -slideWidth) {
        return _position.x - slideWidth * (_currentIndex + 1) +
          (slideWidth / 4f) * (float)Math.Tanh((distance.x + slideWidth) / slideWidth);
      }
      // Within one slide width and away from the edges, content follows the pointer one to one.
      return _position.x - slideWidth * _currentIndex + distance.x;
    }

    /// <summary>
    /// A positive drag (pointer moved right) steps back one index and a negative drag steps
    /// forward, each only inside the range. The tween starts even when the index is unchanged, so
    /// content springs back into place.
    /// </summary>
    public void OnEndDrag(PointerEventData e)
    {
      var index = _currentIndex;
      var distance = this.GetPointerPosition(e) - _dragOrigin;
      if (distance.x >= slideLimen && index > indexRangeMin) {
        index--;
      } else if (distance.x <= -slideLimen && index < indexRangeMax) {
        index++;
      }
      this.StartSlideTo(index);
    }

    /// <summary>
    /// Converts the screen pointer to world space through the camera that received the press, so
    /// drag distances are measured in that camera's world units.
    /// </summary>
    Vector2 GetPointerPosition(PointerEventData e)
    {
      var position = e.pressEventCamera.ScreenToWorldPoint(new Vector3(e.position.x, e.position.y));
      return new Vector2(position.x, position.y);
    }

    public bool isAnimating
    {
      get {
        return _isAnimating;
      }
    }

    public int currentIndex
    {
      get {
        return _currentIndex;
      }
    }

    public int previousIndex
    {
      get {
        return _previousIndex;
      }
    }

    public void Next()
    {
      this.SlideTo(_currentIndex + 1);
    }

    public void Previous()
    {
      this.SlideTo(_currentIndex - 1);
    }

    /// <summary>
    /// Indices outside the range are ignored. A valid request first completes any running tween, so
    /// that tween's index is committed before the new one starts.
    /// </summary>
    public void SlideTo(int index)
    {
      if (indexRangeMin <= index && index <= indexRangeMax) {
        // アニメーション中の場合はアニメーションを終了する
        this.OnSlideAnimationComplete();
        this.StartSlideTo(index);
      }
    }

    /// <summary>
    /// Tweens content x to the page position over animationTime with ease-out, and has iTween call
    /// OnSlideAnimationComplete on this object when done.
    /// </summary>
    void StartSlideTo(int index)
    {
      var x = _position.x - slideWidth * index;
      var animation = iTween.Hash(
        "x",            x,                      //X座標
        "time",         animationTime,          //アニメーション秒
        "easeType",     "easeOutQuad",          //Easing
        "oncomplete",   "OnSlideAnimationComplete", //アニメーション完了後のコール先
        "oncompletetarget", gameObject
        );
      iTween.MoveTo(content, animation);
      _nextIndex = index;
      _isAnimating = true;
    }

    /// <summary>
    /// Also called directly to end a tween early; the _isAnimating guard makes repeat calls
    /// harmless. ChangedEvent fires only when the index actually changed, and previousIndex then
    /// holds the old index.
    /// </summary>
    void OnSlideAnimationComplete()
    {
      if (!_isAnimating) {
        return;
      }
      iTween.Stop(content);
      _isAnimating = false;

      // コールバックのタイミングでは完全に座標が決まってないので、再設定して固める
      var position = content.GetComponent<Transform>().position;
      position.x = _position.x - slideWidth * _nextIndex;
      content.GetComponent<Transform>().position = position;

      if (_currentIndex != _nextIndex) {
        _previousIndex = _currentIndex;
        _currentIndex = _nextIndex;
        this.OnChangedEvent();
      }
    }

    void OnChangedEvent()
    {
      if (ChangedEvent != null) {
        ChangedEvent(this);
      }
    }
  }
}
