/*
 * Holds the scene references BattlefieldBattleAction drives: tactics label, escape and
 * fast-forward buttons, deck selector and its group, change-deck button, and escape and finish
 * effects.
 */
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
public class BattlefieldBattleView : Brirezo.Core.View
{
  public Text        tacticsText;
  public EscapeButton escapeButton;
  public FastforwardButton fastforwardButton;
  public CanvasGroup deckSelectorGroup;
  public DeckSelector deckSelector;
  public Button      changeDeckButton;
  public ScreenEffect escapeEffect;
  public ScreenEffect finishEffect;
}
}
