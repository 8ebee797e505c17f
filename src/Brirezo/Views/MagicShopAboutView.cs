/*
 * Holds the close button for the magic shop about popup.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class MagicShopAboutView : Brirezo.Core.View
    {
        public Button closeButton;
    }
}
