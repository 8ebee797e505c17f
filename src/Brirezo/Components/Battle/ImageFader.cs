using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.Battle
{
  /// <summary>
  /// 画像フェードクラス
  /// </summary>
  [RequireComponent(typeof(Brirezo.Components.UI.Image))]
  public class ImageFader : MonoBehaviour
  {
    private Image m_image;
    /// <summary>
    /// 画像
    /// </summary>
    public Image image
    {
      get
      {
        if (m_image != null) return m_image;
        return m_image = GetComponent<Image>();
      }
    }
    /// <summary>
    /// a値
    /// </summary>
    public float a { get { return image.color.a; } }
    /// <summary>
    /// フェード
    /// </summary>
    /// <param name="to">到達値</param>
    /// <param name="time">時間</param>
    /// <param name="color">表示色</param>
    /// <param name="callback">コールバック</param>
    public void FadeTo(float to, float time, Color color, Action callback = null)
    {
      // Only RGB is taken from color; alpha keeps its current value so the fade starts from what
      // is on screen now.
      image.color = new Color(color.r, color.g, color.b, a);
      // iTween calls OnUpdate and OnComplete by method name, so renaming them stops the fade. An
      // empty action replaces a null callback so OnComplete can always invoke it.
      var param = iTween.Hash(
        "from", a,
        "to", to,
        "time", time,
        "onupdate", "OnUpdate",
        "oncomplete", "OnComplete",
        "oncompleteparams", (callback == null) ? new Action(() => { }) : callback
      );
      iTween.ValueTo(gameObject, param);
    }
    /// <summary>
    /// ユーティリティのアップデート
    /// </summary>
    /// <param name="value">値</param>
    private void OnUpdate(float value)
    {
      // Only alpha changes per tick; the RGB set at the start stays.
      var color = image.color;
      color.a = value;
      image.color = color;
    }
    /// <summary>
    /// コンプリート処理
    /// </summary>
    /// <param name="callback">コールバック</param>
    private void OnComplete(Action callback)
    {
      callback();
    }
  }
}
