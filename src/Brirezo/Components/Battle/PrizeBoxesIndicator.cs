/*
 * Shows prize box counts for a PrizeBoxes model as "×n" texts and redraws them on the model's
 * NotifyEvent once Initialize subscribes; the platinum text is optional and skipped when
 * unassigned. The dungeon variants write counts into the model by rarity key, either from an array
 * or for a single rarity, and DungeonBoxAdd also recolours the text for the added rarity.
 * OnDestroy removes the subscription.
 */
using Brirezo.Models;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.Battle
{
  /// <summary>
  /// プライズボックス表示クラス
  /// </summary>
  [RequireComponent(typeof(CanvasGroupFader))]
  public class PrizeBoxesIndicator : MonoBehaviour
  {
    private CanvasGroupFader m_fader;
    /// <summary>
    /// フェードクラス
    /// </summary>
    public CanvasGroupFader fader
    {
      get
      {
        if (m_fader != null) return m_fader;
        // Cached after the first GetComponent; RequireComponent keeps the component present.
        return m_fader = GetComponent<CanvasGroupFader>();
      }
    }
    /// <summary>
    /// ブロンズポイントテキスト
    /// </summary>
    [SerializeField]
    Text m_prizeBronzeText;
    /// <summary>
    /// シルバーポイントテキスト
    /// </summary>
    [SerializeField]
    Text m_prizeSilverText;
    /// <summary>
    /// ゴールドポイントテキスト
    /// </summary>
    [SerializeField]
    Text m_prizeGoldText;
    /// <summary>
    /// プラチナポイントテキスト
    /// </summary>
    [SerializeField]
    Text m_prizePlatinumText;
    /// <summary>
    /// プライスボックスモデル
    /// </summary>
    PrizeBoxes m_model;
    /// <summary>
    /// 表示破棄時
    /// </summary>
    void OnDestroy()
    {
      if (m_model != null)
      {
        // Unsubscribing keeps the model from calling into this destroyed indicator.
        m_model.NotifyEvent -= OnNotify;
        m_model = null;
      }
    }
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="model">プライスボックスモデル</param>
    public void Initialize(PrizeBoxes model)
    {
      m_model = model;
      m_model.NotifyEvent += OnNotify;
      // Drawing once right away shows the current counts without waiting for a notification.
      OnNotify(m_model);
    }

    /// <summary>
    /// 通知受信時
    /// </summary>
    /// <param name="model">モデル</param>
    private void OnNotify(PrizeBoxes model)
    {
      m_prizeBronzeText.text = $"×{model.bronze}";
      m_prizeSilverText.text = $"×{model.silver}";
      m_prizeGoldText.text = $"×{model.gold}";
      if (m_prizePlatinumText != null)
      {
        m_prizePlatinumText.text = $"×{model.platinum}";
      }
    }

    // ダンジョン限定
    public void DungeonBoxInitialize(PrizeBoxes model,int[] _keeps)
    {
      m_model = model;
      m_model.NotifyEvent += OnNotify;
      // Array index i writes key i+1, so {2,0,1} sets "1" to 2, "2" to 0 and "3" to 1.
      for(int i = 0;i < _keeps.Length;i++){
        model.SetCount((i+1).ToString(),_keeps[i]);
      }
      m_model = model;
      OnNotify(m_model);
    }

    /// <summary>
    /// Unlike DungeonBoxInitialize, this does not subscribe to the model.
    /// </summary>
    public void DungeonBoxSet(PrizeBoxes model,int[] _keeps){
      for(int i = 0;i < _keeps.Length;i++){
        model.SetCount((i+1).ToString(),_keeps[i]);
      }
      m_model = model;
      OnNotify(m_model);
    }

    public void DungeonBoxAdd(PrizeBoxes model,int _rarity)
    {
      // The rarity number as a string is the key passed to Add.
      model.Add(_rarity.ToString());
      m_model = model;
      OnDungeonBoxNotify(m_model,_rarity);
    }

    private void OnDungeonBoxNotify(PrizeBoxes model,int _rarity)
    {
      // Rarities 1 to 4 recolour the bronze, silver, gold and platinum texts in that order;
      // nothing in this class sets the colour back.
      if(_rarity == 1){
        m_prizeBronzeText.color =new Color(0,0.8f,0.6f,1);
        }
      if(_rarity == 2){
        m_prizeSilverText.color = new Color(0,0.8f,0.6f,1);
        }
      if(_rarity == 3)
      {
        m_prizeGoldText.color = new Color(0,0.8f,0.6f,1);
      }
      if(_rarity == 4 && m_prizePlatinumText != null)
      {
        m_prizePlatinumText.color = new Color(0,0.8f,0.6f,1);
      }
      m_prizeBronzeText.text = $"×{model.bronze}";
      m_prizeSilverText.text = $"×{model.silver}";
      m_prizeGoldText.text = $"×{model.gold}";
      if (m_prizePlatinumText != null)
      {
        m_prizePlatinumText.text = $"×{model.platinum}";
      }
    }
  }
}
