/*
 * Configures the Apple shop about popup's header with back and close buttons, and closes the popup
 * when either one is clicked.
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
  public class AppleShopAboutAction : Brirezo.Core.Action<AppleShopAboutView>
  {
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      view.header.ChangeButtons(PopupHeader.LeftButton.BACK, PopupHeader.RightButton.CLOSE);

      yield break;
    }

    void OnViewAdd()
    {
      // The back and close buttons both just remove this popup.
      view.header.backButton.OnClickAsObservable().Subscribe(_ =>
      {
        RemoveSelf();
      });

      view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
      {
        RemoveSelf();
      });
    }
  }
}
