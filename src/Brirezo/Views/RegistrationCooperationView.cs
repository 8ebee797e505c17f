/*
 * Holds the references for a cooperation popup: caution and user-info texts, confirm and cancel
 * buttons, and a header. It has no behavior of its own.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class RegistrationCooperationView : Brirezo.Core.View
    {
        public Text cautionText;
        public Text userName;
        public Text worldName;
        public Text presidentLevel;
        public Button confirmButton;
        public Button cancelButton;
        public PopupHeader header;
    }
}
