/*
 * Scene references for Event2015XmasGiftOneAction, where typeIcon switches its image by the
 * usable_type key.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015XmasGiftOneView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Brirezo.Helpers.ImageLazyLoader itemIcon;
        public Brirezo.Components.UI.ImageSelector typeIcon;
        public Text itemName;
        public Text itemCount;
        public Button button;
    }
}
