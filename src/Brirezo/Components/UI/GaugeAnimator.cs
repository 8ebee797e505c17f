/*
 * Animates a Slider's value with iTween.ValueTo. Each intermediate value reaches the slider
 * through OnUpdate, and CompleteEvent is raised when iTween calls OnComplete. Play swaps the
 * completion callback, so only the latest one stays subscribed.
 */
using UnityEngine;
using System;

namespace Brirezo.Components.UI
{
  /// <summary>
  /// Slider にアニメーションをつけるやつ
  /// </summary>
  [RequireComponent(typeof(UnityEngine.UI.Slider))]
  public class GaugeAnimator : MonoBehaviour
  {
    UnityEngine.UI.Slider m_target;

    Action m_callback;

    public UnityEngine.UI.Slider target
    {
      get {
        // Caches the Slider on first access so later reads skip GetComponent.
        return m_target ?? (m_target = GetComponent<UnityEngine.UI.Slider>());
      }
    }

    public float value
    {
      get {
        return target.value;
      }

      set {
        target.value = value;
      }
    }

    /// <summary>
    /// The callback of the previous Play is removed, so only the latest callback fires on
    /// completion.
    /// </summary>
    public void Play(float from, float to, float time = 1.0f, Action callback = null)
    {
      this.CompleteEvent -= m_callback;
      m_callback = callback;
      if (callback != null) {
        this.CompleteEvent += callback;
      }

      var config = iTween.Hash(
        "from", from,              // 開始位置
        "to", to,                  // 終了位置
        "time", time,              // 実行時間
        "onupdate", "OnUpdate",          // アニメーション進行フレーム
        "oncomplete", "OnComplete"          // アニメーション完了後
        );
      // iTween sends the onupdate and oncomplete messages to this object by name, so OnUpdate and
      // OnComplete must keep these names.
      iTween.ValueTo(gameObject, config);
    }

    public void Skip()
    {
      // Stops the tween on this object and leaves the slider at its last updated value.
      iTween.Stop(gameObject);
    }

    void OnUpdate(float value)
    {
      this.target.value = value;
    }

    void OnComplete()
    {
      CompleteEvent();
    }

    /// <summary>
    /// Starts with an empty handler so OnComplete can invoke it without a null check.
    /// </summary>
    public event Action CompleteEvent = () => {};
  }
}
