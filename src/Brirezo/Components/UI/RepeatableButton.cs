/*
 * A Selectable that fires onClick once on a left-button press and keeps firing while the button
 * stays held and the pointer stays over it. The first repeat comes after _repeatDelay seconds,
 * then one every _repeatInterval. Pointer handlers set _downing and _entering. Update runs the
 * countdown only while both are true and the button is active and interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System;

namespace Brirezo.Components.UI
{
  public class RepeatableButton : Selectable
  {
    [Serializable]
      public class ButtonClickedEvent : UnityEvent { }

    [SerializeField]
    private float _repeatDelay = 0.5f;

    [SerializeField]
    private float _repeatInterval = 0.05f;

    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent _onClick = new ButtonClickedEvent();

    /// <summary>
    /// _downing tracks a held left button, _entering whether the pointer is over the button, and
    /// _remain the seconds until the next repeat click.
    /// </summary>
    bool _downing = false;
    bool _entering = false;
    float _remain = 0;

    protected RepeatableButton()
    { }

    public ButtonClickedEvent onClick
    {
      get { return _onClick; }
      set { _onClick = value; }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);
      // Only the left button clicks or starts repeating.
      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }
      if (this.IsActiveAndInteractable()) {
        _onClick.Invoke();
        _downing = true;
        // Starts the countdown to the first repeat; releasing and pressing again restarts it.
        _remain = _repeatDelay;
      }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
      base.OnPointerUp(eventData);
      if (eventData.button != PointerEventData.InputButton.Left) {
        return;
      }
      if (this.IsActiveAndInteractable()) {
        _downing = false;
      }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
      base.OnPointerEnter(eventData);
      if (this.IsActiveAndInteractable()) {
        _entering = true;
      }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
      base.OnPointerExit(eventData);
      if (this.IsActiveAndInteractable()) {
        _entering = false;
      }
    }

    protected virtual void Update()
    {
      bool isActive = this.IsActiveAndInteractable();
      // Losing activity or interactability clears both flags, so repeating does not resume without
      // a new press once the button is usable again.
      _downing = (_downing && isActive);
      _entering = (_entering && isActive);
      if (_downing && _entering) {
        UpdateRepeat();
      }
    }

    bool IsActiveAndInteractable()
    {
      return IsActive() && IsInteractable();
    }

    void UpdateRepeat()
    {
      // At most one click per frame; any overshoot past zero is dropped, not carried over.
      // Example: with delay 0.5 and 0.2 s frames, clicks come at the press and at 0.6 s, then
      // every frame, since 0.2 exceeds the 0.05 interval.
      _remain -= Time.deltaTime;
      if (_remain <= 0) {
        _onClick.Invoke();
        _remain = _repeatInterval;
      }
    }
  }
}
