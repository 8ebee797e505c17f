/*
 * Backs the confirmation popup shown before giving up a battlefield. It shows the bronze, silver
 * and gold prize box counts as "×N" and turns button clicks into two events: back, close and
 * cancel all raise CancelEvent, and give up raises GiveUpEvent. The opening action subscribes to
 * both events after the popup is added and removes the popup in either handler.
 */
using System;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Models;
using System.Collections;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
public class BattlefieldEscapePopupAction : Brirezo.Core.Action<BattlefieldEscapePopupView>
{
  public class Args : ActionArgs
  {
    public readonly PrizeBoxes prizeBoxes;

    public Args(PrizeBoxes prizeBoxes)
    {
      this.prizeBoxes = prizeBoxes;
    }
  }

  public event System.Action GiveUpEvent;
  public event System.Action CancelEvent;

  protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
  {
    var args = eventData.args as Args;

    view.header.backButton.interactable = true;
    view.header.closeButton.interactable = true;

    view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());
    view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
    view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
    view.giveupButton.OnClickAsObservable().Subscribe(_ => OnClickGiveupButton());

    view.prizeBronzeNumUI.text = string.Format("×{0}", args.prizeBoxes.bronze);
    view.prizeSilverNumUI.text = string.Format("×{0}", args.prizeBoxes.silver);
    view.prizeGoldNumUI.text = string.Format("×{0}", args.prizeBoxes.gold);

    yield break;
  }

  private void OnClickBackButton()
  {
    // The events are invoked directly, so a handler must be attached before any button is clicked.
    CancelEvent();
  }

  private void OnClickCloseButton()
  {
    CancelEvent();
  }

  private void OnClickCancelButton()
  {
    CancelEvent();
  }

  private void OnClickGiveupButton()
  {
    GiveUpEvent();
  }
}
}
