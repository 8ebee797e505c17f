/*
 * Wires down, up, min and max buttons to a NumericText and keeps its value clamped between min and
 * max. Every change goes through UpdateNumber, which clamps, skips unchanged values and refreshes
 * which buttons can be pressed. Only changes made by the buttons raise onChange; setting number,
 * min or max from code does not. Buttons are optional, and each one present is hooked up once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System;

namespace Brirezo.Components.UI
{
  public class NumericUpDown : MonoBehaviour
  {
    [Serializable]
    public class NumericChangeEvent : UnityEvent<int>
    { }

    /// <summary>
    /// Holds the value itself; number reads it back from this text, and no separate copy is stored.
    /// </summary>
    [SerializeField]
    private NumericText _numericText;

    [SerializeField]
    private RepeatableButton _downButton;

    [SerializeField]
    private RepeatableButton _upButton;

    [SerializeField]
    private Button _minButton;

    [SerializeField]
    private Button _maxButton;

    [SerializeField]
    private int _min = 0;

    [SerializeField]
    bool _interactable = true;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name onChange.
    /// </summary>
    [FormerlySerializedAs("onChange")]
    [SerializeField]
    private NumericChangeEvent _onChange = new NumericChangeEvent();

    public NumericChangeEvent onChange
    {
      get { return _onChange; }
      set { _onChange = value; }
    }

    public bool interactable
    {
      get { return _interactable; }
      set {
        _interactable = value;
        UpdateButtons();
      }
    }

    public int number
    {
      get { return _numericText.number; }
      set { UpdateNumber(value); }
    }

    public int min
    {
      get { return _min; }

      set {
        _min = value;
        // Reassigning number clamps the current value into the new range and updates the buttons.
        this.number = this.number;
      }
    }

    [SerializeField]
    private int _max = 99999;

    public int max
    {
      get { return _max; }

      set {
        _max = value;
        this.number = this.number;
      }
    }

    [SerializeField]
    private int _step = 1;

    public int step
    {
      get { return _step; }

      // Stored as an absolute value, so up always adds and down always subtracts.
      set { _step = Mathf.Abs(value); }
    }

    void Awake()
    {
      if (_downButton != null) {
        _downButton.onClick.AddListener(OnClickDown);
      }
      if (_upButton != null) {
        _upButton.onClick.AddListener(OnClickUp);
      }
      if (_minButton != null) {
        _minButton.onClick.AddListener(OnClickMin);
      }
      if (_maxButton != null) {
        _maxButton.onClick.AddListener(OnClickMax);
      }
      // Re-applies the setter so a negative step set in the Inspector becomes positive.
      this.step = this.step;
      UpdateButtons();
    }

    void OnClickDown()
    {
      // onChange fires only when the clamped value differs, so pressing at a limit is silent.
      // Example: with min 0, step 5 and value 3, the value becomes 0 and the event fires; pressing
      // again leaves 0 and does nothing.
      if (UpdateNumber(this.number - _step)) {
        OnChange();
      }
    }

    void OnClickUp()
    {
      if (UpdateNumber(this.number + this.step)) {
        OnChange();
      }
    }

    void OnClickMin()
    {
      if (UpdateNumber(_min)) {
        OnChange();
      }
    }

    void OnClickMax()
    {
      if (UpdateNumber(_max)) {
        OnChange();
      }
    }

    /// <summary>
    /// Returns whether the displayed value changed. Example: with range 0..99999, 99998 plus 5
    /// clamps to 99999; a later plus 5 clamps to the same 99999 and returns false.
    /// </summary>
    bool UpdateNumber(int value)
    {
      value = Mathf.Clamp(value, _min, _max);
      if (_numericText.number == value) {
        return false;
      }
      _numericText.number = value;
      UpdateButtons();
      return true;
    }

    /// <summary>
    /// Down and min buttons disable at the lower bound, up and max at the upper bound, and all of
    /// them disable when interactable is false.
    /// </summary>
    void UpdateButtons()
    {
      var number = this.number;
      if (_downButton != null) {
        _downButton.interactable = (_interactable && number > _min);
      }
      if (_upButton != null) {
        _upButton.interactable = (_interactable && number < _max);
      }
      if (_minButton != null) {
        _minButton.interactable = (_interactable && number > _min);
      }
      if (_maxButton != null) {
        _maxButton.interactable = (_interactable && number < _max);
      }
    }

    void OnChange()
    {
      _onChange.Invoke(_numericText.number);
    }
  }
}
