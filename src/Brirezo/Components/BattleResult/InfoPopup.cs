/*
 * Item popup that follows a target transform. Show fills in the category and item name and starts
 * tracking. Update keeps the popup 28 units above the target and hides it whenever its screen
 * point leaves m_visibleRect. Hide stops tracking.
 */
using Brirezo.Services;
using Brirezo.Types;
using MimeTia;
using Or.DI;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Brirezo.Components.BattleResult
{
  /// <summary>
  /// ポップアップ表示クラス
  /// </summary>
  [RequireComponent(typeof(CanvasGroup))]
  public class InfoPopup : MonoBehaviour
  {
    private CanvasGroup m_group;
    /// <summary>
    /// カテゴリ表示
    /// </summary>
    [SerializeField]
    Text categoryUI;
    /// <summary>
    /// アイテム名表示
    /// </summary>
    [SerializeField]
    Text itemNameUI;
    /// <summary>
    /// 表示部分
    /// </summary>
    [SerializeField]
    RectTransform m_visibleRect;
    Transform m_target;
    /// <summary>
    /// クループ情報
    /// </summary>
    public CanvasGroup group
    {
      get
      {
        if (m_group != null) return m_group;
        return m_group = GetComponent<CanvasGroup>();
      }
    }
    /// <summary>
    /// ショー
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="category">分類</param>
    /// <param name="itemName">アイテム名</param>
    public void Show(Transform target, string category, string itemName)
    {
      group.alpha = 1F;
      m_target = target;
      // The category is followed by " / " so the two texts read as one line.
      categoryUI.text = category + " / ";
      itemNameUI.text = itemName;
    }
    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide()
    {
      // Clearing the target stops Update, so alpha stays at 0.
      group.alpha = 0F;
      m_target = null;
    }
    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
      if (m_target != null)
      {
        var pos = m_target.transform.position;
        this.transform.position = new Vector2(pos.x, pos.y + 28);

        var cam = Container.Get<UICamera>().mainCamera;
        // The UI camera from the container is used for both the projection and the rect test.
        var p = cam.WorldToScreenPoint(this.transform.position);
        var contains = RectTransformUtility.RectangleContainsScreenPoint(m_visibleRect, p, cam);
        // Visibility is set each frame, overriding the alpha that Show set.
        group.alpha = (contains ? 1 : 0);
      }
    }
  }
}
