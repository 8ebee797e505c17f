/*
 * Holds the close button for the Google magic shop about popup.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class MagicShopAboutView_Google : Brirezo.Core.View
    {
        public Button closeButton;
    }
}
