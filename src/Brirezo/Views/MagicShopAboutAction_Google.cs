/*
 * Google-side magic shop about popup; its close button is wired during load to remove the popup.
 */
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
  public class MagicShopAboutAction_Google : Brirezo.Core.Action<MagicShopAboutView_Google>
  {
    protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      // The listener is added on each load.
      view.closeButton.onClick.AddListener(RemoveSelf);
      yield break;
    }

    void OnViewAdd()
    {
    }

    void OnViewRemove()
    {
    }
  }
}
