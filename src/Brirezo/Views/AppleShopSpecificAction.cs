/*
 * Shows the specified-commercial-transactions legal text by loading a text asset from an asset
 * bundle during view load, and closes on the back or close button.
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
  public class AppleShopSpecificAction : Brirezo.Core.Action<AppleShopSpecificView>
  {
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      string uri = "Shared/LawText/specified.txt";

      // The callback writes the loaded text, and RequestWait holds the load coroutine until the
      // request finishes.
      ParallelRequest req = new ParallelRequest();
      req.LoadBundleAssetAsync<TextAsset>(uri, (string path, TextAsset asset) => {
        view.text.text = asset.text;
      }, false);

      yield return req.RequestWait();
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
