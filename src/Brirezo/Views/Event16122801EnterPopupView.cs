/*
 * Scene references for the entry popup: confirm and cancel buttons, the header, and the text that
 * shows the needed food count.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event16122801EnterPopupView : Brirezo.Core.View
    {
        public Button            ConfirmButton;
        public Button            CancelButton;
        public Text              text_FoodCount;
        public PopupHeader       header;
    }
}
