/*
 * Holds the references for the save-switch confirmation popup: the target save name, four text
 * fields for its details, and close, confirm and cancel buttons.
 */
using Brirezo.Core;
using Or.DI;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class RegistrationDataSelectView : Brirezo.Core.View
    {
        public Text savedataName;
        public Button closeButton;
        public Button confirmButton;
        public Button cancelButton;
        public Text userName;
        public Text userLv;
        public Text lastPlay;
        public Text worldName;
    }
}
