/*
 * Scene references for the present confirm popup, where cardIcon uses the same AlreadyGift type as
 * the card list icons.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015XmasGirlPresentConfirmView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Brirezo.Views.Event2015Xmas.AlreadyGift cardIcon;
        public Button button;
        public Text charaName;
    }
}
