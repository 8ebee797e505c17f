/*
 * A Text that holds its content as a formatted integer. Assigning text parses it and reformats it,
 * and setting number formats through NumberToText with optional zero fill, thousands separators
 * and a leading plus. Changing any format option re-reads the current number and writes it back,
 * so the display follows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Brirezo.Components.UI
{
  [AddComponentMenu("Brirezo/UI/NumericText")]
  public class NumericText : Text
  {
    [SerializeField]
      private bool _allowSign;

    [SerializeField]
    private bool _allowThousands = true;

    [SerializeField]
    private int _zeroFillDigits = 0;

    public override string text
    {
      get { return base.text; }

      set { number = TextToNumber(value); }
    }

    public int number
    {
      get { return TextToNumber(base.text); }

      set { base.text = NumberToText(value); }
    }

    /// <summary>
    /// Example with zero fill 6, thousands on and sign on: 1234 becomes "001234", then "001,234",
    /// then "+001,234". Negative values keep their own minus sign and get no plus.
    /// </summary>
    string NumberToText(int value)
    {
      string allNumber = value.ToString();

      if (_zeroFillDigits > 0) {
        allNumber = value.ToString("D" + _zeroFillDigits);
      }

      if (_allowThousands) {
        allNumber = Regex.Replace(allNumber, @"(\d{1,3})(?=(?:\d{3})+(?!\d))", "$1,");
      }

      if (_allowSign) {
        var sign = value < 0 ? "" : "+";
        return sign + allNumber;
      } else {
        return allNumber;
      }
    }

    /// <summary>
    /// Parses with a leading sign and thousands separators allowed; text that cannot be parsed or
    /// is out of range yields 0. No format provider is passed, so the current culture's separators
    /// apply.
    /// </summary>
    int TextToNumber(string value)
    {
      var number = 0;
      var style = NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands;

      Int32.TryParse(value, style, null, out number);

      return number;
    }

    public bool allowSign
    {
      get { return _allowSign; }
      set {
        _allowSign = value;
        UpdateTextComponent();
      }
    }

    public bool allowThousands
    {
      get { return _allowThousands; }
      set {
        _allowThousands = value;
        UpdateTextComponent();
      }
    }

    public int zeroFillDigits
    {
      get { return _zeroFillDigits; }
      set {
        _zeroFillDigits = value;
        UpdateTextComponent();
      }
    }

    /// <summary>
    /// Reformats whatever text was serialized once the component starts.
    /// </summary>
    protected override void Start()
    {
      UpdateTextComponent();
    }

    /// <summary>
    /// Round-trips the number so the text is reformatted with the current options.
    /// </summary>
    void UpdateTextComponent()
    {
      this.number = number;
    }
  }
}
