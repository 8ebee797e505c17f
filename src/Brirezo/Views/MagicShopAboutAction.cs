/*
 * Magic shop about popup whose close button removes it; the listener is added during view load.
 */
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class MagicShopAboutAction : Brirezo.Core.Action<MagicShopAboutView>
    {
        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Adding the listener here rather than on view add means it is added on each load.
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
