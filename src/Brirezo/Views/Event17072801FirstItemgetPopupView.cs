/*
 * Holds parallel slot arrays, icon loaders and name labels indexed by reward position, plus the
 * confirm button.
 */
using Brirezo.Core;
using Or.Serialization;
using Brirezo.Helpers;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17072801FirstItemgetPopupView : Brirezo.Core.View
    {
        public ImageLazyLoader[] ItemIconLazyLoaders;
        public Text[] text_ItemNames;
        public Button confirmButton;
    }
}
