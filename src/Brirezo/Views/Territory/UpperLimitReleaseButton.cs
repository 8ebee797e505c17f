/*
 * Holds an office info dictionary and the two sprites for the button's on and off looks.
 */
using UnityEngine;
using Or.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Core;
using Brirezo.Commands;

namespace Brirezo.Views.Territory {
  public class UpperLimitReleaseButton : MonoBehaviour {
    JsonDictionary officeInfo;
    public Sprite onSprite;
    public Sprite offSprite;
}
}
