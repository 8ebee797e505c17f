/*
 * Give-up button. A click shrinks the image to 80 percent, locks the button and raises ClickEvent.
 * Reset restores scale and clickability, while Disable restores scale but keeps the button locked.
 */
using Brirezo.Services;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using System;

namespace Brirezo.Components.Battle
{
  /// <summary>
  /// ギブアップボタンクラス
  /// </summary>
  [RequireComponent(typeof(Button))]
  public class GiveupButton : MonoBehaviour
  {
    /// <summary>
    /// バトルボタン
    /// </summary>
    [SerializeField]
    Button m_button;
    /// <summary>
    /// 画像
    /// </summary>
    [SerializeField]
    Image m_image;
    /// <summary>
    /// クリックイベント
    /// </summary>
    public event Action ClickEvent;
    /// <summary>
    /// 開始処理
    /// </summary>
    void Start()
    {
      m_button.OnClickAsObservable().Subscribe(_ =>
      {
        m_image.transform.localScale = new Vector2(0.8f,0.8f);
        // Locking before raising the event keeps further clicks from firing it again until Reset.
        m_button.interactable = false;
        ClickEvent();
      });
    }
    /// <summary>
    /// 画像をリセットする
    /// </summary>
    public void Reset(){
      m_image.transform.localScale = new Vector2(1,1);
      m_button.interactable = true;
    }
    /// <summary>
    /// ボタンを無効にする
    /// </summary>
    public void Disable(){
      m_image.transform.localScale = new Vector2(1,1);
      m_button.interactable = false;
    }
  }
}
