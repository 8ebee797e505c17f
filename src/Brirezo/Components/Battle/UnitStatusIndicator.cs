/*
 * Displays one battle unit's status: face icon, HP gauge, rebirth-count badge, death or escape
 * state, helper marker, and rows of buff and debuff icons. Initialize subscribes to the unit
 * model's NotifyEvent, and each notification redraws everything through Refresh, which rebuilds
 * the icon rows from the model's lists. Reset returns the slot to an empty look and drops the
 * subscription, so it must run before the indicator is reused for another unit.
 */
using System;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using LWF;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.Battle
{
  /// <summary>
  /// ユニットステータスインディケーター
  /// </summary>
  public class UnitStatusIndicator : MonoBehaviour
  {
    /// <summary>
    /// 顔画像
    /// </summary>
    [SerializeField]
    UnityEngine.UI.Image m_faceIcon;
    /// <summary>
    /// 顔画像読み込み
    /// </summary>
    [SerializeField]
    ImageLazyLoader m_loader;
    /// <summary>
    /// フレーム
    /// </summary>
    [SerializeField]
    UnityEngine.UI.Image m_frame;
    /// <summary>
    /// 死亡画像
    /// </summary>
    [SerializeField]
    UnityEngine.UI.Image m_deathImage;
    /// <summary>
    /// HPゲージスライダー
    /// </summary>
    [SerializeField]
    Slider m_gauge;
	/// <summary>
	/// バフアイコンオブジェクト
	/// </summary>
	[SerializeField]
	GameObject m_buffIcons;
    /// <summary>
    /// デバフアイコンオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_debuffIcons;
    /// <summary>
    /// ステータスアイコン読み込み
    /// </summary>
    [SerializeField]
    GameObject m_statusIconLoader;
    /// <summary>
    /// 空状態での顔画像
    /// </summary>
    [SerializeField]
    Sprite m_emptyFaceImage;
    /// <summary>
    /// 輪廻Badge
    /// </summary>
    [SerializeField]
    TransmigrateIcon badge;
    /// <summary>
    /// 逃走時の画像
    /// </summary>
    [SerializeField]
    GameObject m_EscapeImage;
    /// <summary>
    /// ヘルパー表示
    /// </summary>
    [SerializeField]
    GameObject m_helperIcons;
    /// <summary>
    /// ユニットモデル
    /// </summary>
    Models.Unit m_model;
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="model">ユニットモデル</param>
    public void Initialize(Models.Unit model)
    {
      m_model = model;
      m_model.NotifyEvent += OnNotify;
		// The face sprite loads lazily from the card id; Reset puts m_emptyFaceImage back.
		m_loader.Load(ImageHelper.GetCharaIconPath((int)model.cardId));
      Refresh(model);
		m_helperIcons.SetActive(model.isHelper);
    }
    /// <summary>
    /// ユニットステータスをリセットする
    /// </summary>
    public void Reset()
    {
        // Revive clears the death and escape looks before the slot is emptied.
        Revive();
        m_gauge.value = 0;
        m_faceIcon.sprite = m_emptyFaceImage;
		badge.Visible(false);
      if (m_model != null)
      {
        m_model.NotifyEvent -= OnNotify;
        m_model = null;
      }
      ClearBuff(m_buffIcons);
      ClearBuff(m_debuffIcons);
    }
    /// <summary>
    /// 通知受信時
    /// </summary>
    /// <param name="model">ユニットモデル</param>
    private void OnNotify(Models.Unit model)
    {
      Refresh(model);
    }
    /// <summary>
    /// リフレッシュする
    /// </summary>
    /// <param name="model">ユニットモデル</param>
    private void Refresh(Models.Unit model)
    {
      // The gauge takes a 0 to 1 ratio, so 30 of 120 HP gives 0.25.
      var life = (float)model.nowLife / (float)model.maxLife;
      m_gauge.value = life;

	  if (model.transmigrationCount > 0)
	  {
		  badge.Visible(true);
		  badge.setImage((int)model.transmigrationCount);
	  }
	  else
	  {
  		badge.Visible(false);
	  }


      // Escape is checked first, so a unit flagged both escaped and dead shows the escape look.
      if (model.isEscaped)
      {
        Escaped();
      }
      else if (model.isDeath)
      {
        Death();
      }
      else
      {
        Revive();
      }

      ResetBuff(m_buffIcons, model.buffs);

      var badStates = new System.Collections.Generic.List<string>();
      badStates.AddRange(model.debuffs);
      // Debuffs and bad states share one row, with debuffs first.
      badStates.AddRange(model.badStates);
      ResetBuff(m_debuffIcons, badStates);
    }
    /// <summary>
    /// 逃走状態
    /// </summary>
    void Escaped()
    {
      m_deathImage.enabled = false;
      m_EscapeImage.SetActive(true);
      m_faceIcon.color = new Color(0.6F, 0.6F, 0.6F);
      m_frame.color = new Color(0.6F, 0.6F, 0.6F);
    }
    /// <summary>
    /// 死亡状態
    /// </summary>
    void Death()
    {
      // Greys face and frame to 0.6 like Escaped, but shows the death image instead.
      m_deathImage.enabled = true;
      m_faceIcon.color = new Color(0.6F, 0.6F, 0.6F);
      m_frame.color = new Color(0.6F, 0.6F, 0.6F);
    }
    /// <summary>
    /// 生存状態
    /// </summary>
    void Revive()
    {
      m_deathImage.enabled = false;
      m_EscapeImage.SetActive(false);
      m_faceIcon.color = Color.white;
      m_frame.color = Color.white;
    }
    /// <summary>
    /// バフのクリア
    /// </summary>
    /// <param name="ui">UI</param>
    void ClearBuff(GameObject ui)
    {

      // The result includes ui's own transform, which the check skips so only the children are
      // destroyed.
      var childs = ui.GetComponentsInChildren<Transform>();
      Array.ForEach(childs, (i) =>
      {
        if (i != ui.transform)
        {
          // Unity destroys objects at the end of the frame, so during ResetBuff the old icons are
          // still present while the new ones are added.
          Destroy(i.gameObject);
        }
      });
    }
    /// <summary>
    /// バフのセット
    /// </summary>
    /// <param name="ui">UI</param>
    /// <param name="buffs">バフリスト</param>
    void SetBuff(GameObject ui, System.Collections.Generic.List<String> buffs)
    {
      int i = 0;
      buffs.ForEach(state =>
      {
        // Only earlier entries are compared, so only the first occurrence of each name gets an
        // icon: ["atk","def","atk"] yields two icons.
        bool isSame = false;
        for (int n = 0; n < i; n++)
        {
          if (state == buffs[n])
          {
            isSame = true;
          }
          if (isSame)
          {
            break;
          }
        }
        if (!isSame)
        {
          // Each icon is a copy of the m_statusIconLoader template, parented under the row in list
          // order.
          GameObject buffIcon = Instantiate(m_statusIconLoader);
          var addIcon = buffIcon.GetComponent<statusIconLoader>();
          addIcon.setImage(state);
          buffIcon.transform.SetParent(ui.transform);
        }
        // i counts the entries already seen, because List.ForEach gives no index.
        i = i + 1;
      });
    }

    /// <summary>
    /// バフをリセットする
    /// </summary>
    /// <param name="ui">UI</param>
    /// <param name="buffs">バフリスト</param>
    void ResetBuff(GameObject ui, System.Collections.Generic.List<String> buffs)
    {
      ClearBuff(ui);
      SetBuff(ui, buffs);
    }

    /// <summary>
    /// カラーマトリックスをセットする
    /// </summary>
    /// <param name="matrix">マトリックス</param>
    public void SetColorMatrix(Matrix4x4 matrix)
    {
      // The face icon needs an ImageColorMatrix component.
      m_faceIcon.GetComponent<ImageColorMatrix>().colorMatrix = matrix;
    }
  }
}
