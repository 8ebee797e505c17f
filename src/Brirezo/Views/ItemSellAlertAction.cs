/*
 * Warning popup shown before selling, wired with UniRx click streams. Cancel and the header's
 * close button both just close it. The sell button closes it and raises ConfirmedEvent.
 */
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using UniRx;
  using Brirezo.Core;

  public class ItemSellAlertAction : Core.Action<ItemSellAlertView>
  {
    /// <summary>
    /// Starts with an empty handler, so it can be raised with no subscribers.
    /// </summary>
    public event System.Action ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      view.cancelButton.OnClickAsObservable().Subscribe(
      _ =>
      {
        RemoveSelf();
      });

      view.sellButton.OnClickAsObservable().Subscribe(
      _ =>
      {
        OnClickSellButton();
      });

      // ヘッダーの閉じるボタン
      view.header.closeButton.OnClickAsObservable().Subscribe(
      _ =>
      {
        RemoveSelf();
      });
      yield break;
    }

    private void OnClickSellButton()
    {
      RemoveSelf();
      ConfirmedEvent();
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }
  }
}
