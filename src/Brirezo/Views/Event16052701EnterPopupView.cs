/*
 * Scene references for the entry popup: the confirm and cancel buttons, the needed-food text and
 * the header.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event16052701EnterPopupView : Brirezo.Core.View
    {
        public Button ConfirmButton;
        public Button CancelButton;
        public Text text_FoodCount;

        public PopupHeader header;
    }
}
