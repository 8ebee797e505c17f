/*
 * Maintenance popup for the Apple shop; it does no loading and closes on the back or close button.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using System.Collections;
using UniRx;
using UniRx.Triggers;

namespace Brirezo.Views
{
  public class AppleShopMenteAction : Brirezo.Core.Action<AppleShopMenteView>
  {
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      yield break;
    }

    void OnViewAdd()
    {
      // Both header buttons remove this popup.
      view.header.closeButton.onClick.AddListener(() =>
      {
        RemoveSelf();
      });

      view.header.backButton.onClick.AddListener(() =>
      {
        RemoveSelf();
      });
    }
  }
}
