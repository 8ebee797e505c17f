/*
 * Holds the effect list's content container, item prefab and close button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
  public class TimeLimitItemEffectView : Brirezo.Core.View
  {
    public RectTransform content;

    public GameObject effectItem;

    public Button closeButton;
  }
}
