/*
 * Scene references that Event2015XmasErudoraidoUseAction fills in and listens to.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015XmasErudoraidoUseView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Brirezo.Helpers.ImageLazyLoader itemIcon;
        public Text itemName;
        public Text itemCount;
        public Button button;
    }
}
