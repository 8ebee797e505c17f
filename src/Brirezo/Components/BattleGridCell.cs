/*
 * Grid cell that forwards Unity UI pointer enter, exit, down and up to C# events carrying the cell
 * itself. It also exposes a state string stored in a StateSprite and a switch for the leader icon.
 * Pointer up also plays the click sound.
 */
using System;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brirezo.Components
{
  public class BattleGridCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
  {
    /// <summary>
    /// Each event starts with an empty handler, so it can be raised with no subscribers.
    /// </summary>
    public event Action<BattleGridCell> PointerEnterEvent = _ => { };
    public event Action<BattleGridCell> PointerExitEvent = _ => { };
    public event Action<BattleGridCell> PointerDownEvent = _ => { };
    public event Action<BattleGridCell> PointerUpEvent = _ => { };

    [SerializeField]
    StateSprite m_stateSprite;
    [SerializeField]
    SpriteRenderer m_leaderIcon;
    /// <summary>
    /// Reading or writing state goes straight to the StateSprite.
    /// </summary>
    public string state { get { return m_stateSprite.state; } set { m_stateSprite.state = value; } }
    /// <summary>
    /// Write-only; it toggles the leader SpriteRenderer.
    /// </summary>
    public bool isLeader { set { m_leaderIcon.enabled = value; } }

    /// <summary>
    /// ポインターエンターイベントに登録されているイベントのDelegateを呼び出す
    /// </summary>
    /// <param name="eventData">データ</param>
    public void OnPointerEnter(PointerEventData eventData)
    {
      PointerEnterEvent(this);
    }
    /// <summary>
    /// ポインターエグジットイベントに登録されているイベントのDelegateを呼び出す
    /// </summary>
    /// <param name="eventData">データ</param>
    public void OnPointerExit(PointerEventData eventData)
    {
      PointerExitEvent(this);
    }
    /// <summary>
    /// ポインターダウンイベントに登録されているイベントのDelegateを呼び出す
    /// </summary>
    /// <param name="eventData">データ</param>
    public void OnPointerDown(PointerEventData eventData)
    {
      PointerDownEvent(this);
    }
    /// <summary>
    /// ポインターアップイベントに登録されているイベントのDelegateを呼び出す
    /// </summary>
    /// <param name="eventData">データ</param>
    public void OnPointerUp(PointerEventData eventData)
    {
      // The sound plays before subscribers run.
      Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK, true);
      PointerUpEvent(this);
    }
  }
}
