/*
 * Simple how-to popup: its close button, wired at load, removes it, and OnViewAdd does nothing.
 */
using Brirezo.Core;
using System.Collections;
using UnityEngine;

namespace Brirezo.Views
{
  public class SummerFes2015HowtoAction : Brirezo.Core.Action<SummerFes2015HowtoView>
  {
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      view.closeButton.onClick.AddListener(OnClose);
      yield break;
    }

    protected void OnViewAdd()
    {
    }

    void OnClose()
    {
      RemoveSelf();
    }
  }
}
