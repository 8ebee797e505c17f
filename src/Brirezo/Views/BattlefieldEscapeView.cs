/*
 * Holds the background sprite and the screen effect used by the escape sequence.
 */
using Brirezo.Core;
using Brirezo.Components.Battle;
using Brirezo.Views.BattlefieldMap;
using UnityEngine.UI;

namespace Brirezo.Views
{
public class BattlefieldEscapeView : Brirezo.Core.View
{
  public BattlefieldBackground background;
  public ScreenEffect escapeEffect;
}
}
