/*
 * Shows the fund-settlement legal text: it loads a text asset from an asset bundle into the view
 * during load, and closes on the back or close button.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using UnityEngine.UI;
using System.Collections;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.Events;

namespace Brirezo.Views
{
  public class AppleShopFundAction : Brirezo.Core.Action<AppleShopFundView>
  {
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      string uri = "Shared/LawText/fund.txt";

      // The request's callback fills the text, and RequestWait keeps the load coroutine suspended
      // until the asset request completes.
      ParallelRequest req = new ParallelRequest();
      req.LoadBundleAssetAsync<TextAsset>(uri, (string path, TextAsset asset) => {
        view.text.text = asset.text;
      }, false);

      yield return req.RequestWait();

    }

    void OnViewAdd()
    {
      // Close and back both remove the popup.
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
